/*
 * Contract for a video pipe that signals init, reports its state, and starts, stops or restarts.
 */
using System;
using System.Reactive;

namespace Ixnotro.Core.Engine
{
    public interface IVideoFlow
    {
        IObservable<Unit> ObserveInit { get; }

        PipeProcessState ProcessState { get; }

        void Restart();
        
        void StartPipe();

        void StopPipe();
    }
}
