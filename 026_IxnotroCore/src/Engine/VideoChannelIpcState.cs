/*
 * Holds a VideoChannel, registering it with this object's CompositeTrack, which Dispose disposes,
 * and exposes its IPC-ready notifications.
 */
using System;
using System.Reactive.Linq;
using UtilsDisposables;

namespace Ixnotro.Core.Engine
{
    class VideoChannelIpcState : IDisposable
    {
        private readonly CompositeTrack _disposables = new CompositeTrack();

        public IObservable<bool> ObserveIpcReady { get; }

        public VideoChannel Channel { get; }
        
        public VideoChannelIpcState(VideoChannel channel)
        {
            Channel = _disposables.AddNew(channel);
            
            // Whatever payload each notification carries, it becomes true; this stream never emits
            // false.
            ObserveIpcReady = channel.ObserveChannelIpcReady.Select(_ => true);
        }

        public void Dispose() => _disposables.Dispose();
    }
}
