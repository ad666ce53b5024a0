/*
 * Fans snapshot work out to three managers that share one frame: sending to the host, the storage
 * archive, and the recent-events files. Event collections go to both file managers, and each
 * applies its own filter. A frame is needed whenever any of the three has pending work. Every
 * processed frame is offered to all three, and each one does nothing when its queue or flag is
 * empty.
 */
using System;
using System.Reactive.Concurrency;
using System.Xml.Serialization;
using Ixnotro.Common.Models;
using Ixnotro.Common.Utils;
using Ixnotro.Storage.Configs;
using Loggers;
using Player.Contracts;
using Player.Interfaces;
using Player.Pipe.PlayerPipes.EventsProcessor;
using Player.Playback;
using UtilsCommon;
using UtilsDisposables;
using UtilsWinApi;
using BrandContract;
using PanelRecentEvents.Config;

namespace Player.Pipe.PlayerPipes.SnapshotProcessors
{
    internal class SnapshotsManager : IDisposable
    {
        private readonly SendSnapshotManager _sendSnap;
        private readonly StoreSnapshotsManager _storeSnap;
        private readonly RecentSnapshotsManager _recentSnap;
        public IObservable<byte[]> ObserveSnapshot => _sendSnap.ObserveSnapshot;

        private readonly CompositeTrack _disposables = new CompositeTrack();

        public SnapshotsManager(IScheduler ctx, string id, ISnapshotHost snapshotHost, IServiceResources serviceResources, ISnapshotCriteria recCriteria)
        {
            _storeSnap = _disposables.AddNew(new StoreSnapshotsManager(ctx, id, serviceResources));
            _recentSnap = _disposables.AddNew(new RecentSnapshotsManager(ctx, id, recCriteria));
            _sendSnap = _disposables.AddNew(new SendSnapshotManager(snapshotHost));
        }

        internal void RequestSnapshot()
        {
            _sendSnap.SendSnapshot();
        }

        internal void SaveSnapshot(EventModelsCollection evnts)
        {
            _storeSnap.SaveSnapshot(evnts);
            _recentSnap.SaveSnapshot(evnts);
        }

        internal bool CheckSnapshotRequested()
        {
            // The short-circuit stops at the first manager with work. The send check uses reset
            // false, so it only peeks, and its own ProcessSnapshot clears the flag.
            return _sendSnap.CheckSnapshotRequested() || _storeSnap.CheckSnapshotRequested() || _recentSnap.CheckSnapshotRequested();
        }

        internal void ProcessSnapshot(FrameInfo frameInfo)
        {
            // Each manager drains only its own flag or queue, so calling all three is harmless
            // when only one of them asked for the frame.
            _sendSnap.ProcessSnapshot(frameInfo);
            _storeSnap.ProcessSnapshot(frameInfo);
            _recentSnap.ProcessSnapshot(frameInfo);
        }

        public void Dispose()
        {
            _disposables.Dispose();
        }
    }
}
