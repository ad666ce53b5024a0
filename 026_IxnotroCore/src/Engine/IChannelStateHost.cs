/*
 * Contract for anything that exposes a stream of VideoStateModel channel states.
 */
using System;
using Player.Contracts;

namespace Ixnotro.Core.Engine
{
    public interface IChannelStateHost
    {
        IObservable<VideoStateModel> ObserveChannelState { get; }
    }
}
