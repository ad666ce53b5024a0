/*
 * Filters incoming event collections through the recent-events criteria and queues the matches
 * under a lock. On the next processed frame it writes each queued collection's JPEG and per-event
 * meta files into a folder named by the channel id, under the recent-events snapshots directory.
 * SaveSnapshot and ProcessSnapshot can run on different threads, so the queue is only touched
 * under _sync. CheckSnapshotRequested lets the caller skip encoding a frame while the queue is
 * empty.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reactive.Concurrency;
using Ixnotro.Common.Models;
using Ixnotro.Common.Utils;
using Loggers;
using PanelRecentEvents.Config;
using Player.Interfaces;
using Player.Pipe.PlayerPipes.EventsProcessor;
using UtilsCommon;
using UtilsDisposables;

namespace Player.Pipe.PlayerPipes.SnapshotProcessors
{
    /// <summary>
    /// Queues event collections that match the recent-events criteria and writes one JPEG, with a
    /// meta file per event, for each queued collection into a per-channel folder under the
    /// recent-events snapshots directory.
    /// </summary>
    internal class RecentSnapshotsManager : SaveSnapshotManager, IDisposable
    {
        private readonly IScheduler _ctx;
        private readonly string _id;
        private readonly ISnapshotCriteria _recCriteria;
        private readonly CompositeTrack _disposables = new CompositeTrack();
        private readonly object _sync = new object();
        /// <summary>
        /// Collections waiting for the next frame; SaveSnapshot fills it and ProcessSnapshot drains
        /// it.
        /// </summary>
        private readonly List<EventModelsCollection> _events = new List<EventModelsCollection>();

        public RecentSnapshotsManager(IScheduler ctx, string id, ISnapshotCriteria recCriteria)
        {
            _ctx = ctx;
            _id = id;
            var path = RecentEventsEnvironmentConfig.RecentEventsSnapshotsDir;
            _recCriteria = recCriteria;
        }

        public void SaveSnapshot(EventModelsCollection evnts)
        {
            lock (_sync)
            {
                // A collection is queued whole when at least one of its events matches, and later
                // every event in it gets a meta file, not only the matching ones.
                if (evnts.Events.Any(e => _recCriteria.CollectForRecent(e)))
                    _events.Add(evnts);
            }
        }

        public bool CheckSnapshotRequested()
        {
            bool res = false;
            lock (_sync)
            {
                res = _events.Count != 0;
            }

            return res;
        }

        public void ProcessSnapshot(FrameInfo frameInfo)
        {
            var evnts = new EventModelsCollection[0];
            lock (_sync)
            {
                // Taking the queue out under the lock keeps the disk writes outside it, so
                // SaveSnapshot callers are not held up by file I/O.
                evnts = _events.ToArray();
                _events.Clear();
            }

            var path = Path.Combine(RecentEventsEnvironmentConfig.RecentEventsSnapshotsDir, _id);
            evnts.Where(i => i.Events.Length != 0).ForEach(i =>
                {
                    try
                    {
                        // Creating the folder is repeated for each collection and does nothing
                        // when it already exists; a failure here or in the write is logged, and
                        // the remaining collections are still saved.
                        Directory.CreateDirectory(path);
                        SaveSnapshot(i.Events, frameInfo.Bytes, i.RecentSnapshotName, path);
                    }
                    catch (Exception ex)
                    {
                        ex.Log();
                    }
                },
                e => e.Log());
        }

        public void Dispose()
        {
            _disposables.Dispose();
        }
    }
}
