/*
 * Writes archive snapshots for event collections whose events have types that the channel stores.
 * Channel and global storage configs are watched and combined on the scheduler into the current
 * folder and the set of stored types. Until both have emitted a changed value, the folder is empty
 * and no types are supported, so nothing is queued. Queued collections are written with the next
 * frame under their storage name, keeping only events of supported types.
 */
using System;
using System.Linq;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Collections.Generic;
using Ixnotro.Common.Models;
using Ixnotro.Storage.Configs;
using Loggers;
using Player.Interfaces;
using Player.Pipe.PlayerPipes.EventsProcessor;
using UtilsCommon;
using UtilsDisposables;
using BrandContract;

namespace Player.Pipe.PlayerPipes.SnapshotProcessors
{
    internal class StoreSnapshotsManager : SaveSnapshotManager, IDisposable
    {
        private readonly IScheduler _ctx;
        private readonly string _id;
        private readonly object _sync = new object();
        private readonly List<EventModelsCollection> _events = new List<EventModelsCollection>();
        private string _actualPath = "";
        private EventTypeModels[] _supportedTypes = new EventTypeModels[0];
        private readonly CompositeTrack _disposables = new CompositeTrack();

        public StoreSnapshotsManager(IScheduler ctx, string id, IServiceResources serviceResources)
        {
            _ctx = ctx;
            _id = id;

            var globalCfg = _disposables.AddNew(StorageConfigManager.Get());
            var cfg = _disposables.AddNew(ChannelStorageConfigManager.Get(id, serviceResources));

            // Only emissions whose current value differs from the previous one pass, so repeated
            // identical configs do not reset the state.
            var obsGlobalCfg = globalCfg.ObserveConfig
                .Where(i => i.Previous != i.Current)
                .Select(i => i.Current)
                .ObserveOnSafe(ctx);

            // The channel's own archive path wins; when it is null, the global config's snapshot
            // path for this channel id is used.
            cfg.ObserveConfig
                .Where(i => i.Previous != i.Current)
                .Select(i => i.Current)
                .ObserveOnSafe(ctx)
                .CombineLatest(obsGlobalCfg,
                    (chC, c) => new
                    {
                        snapPath = chC.SnapshotsArchivePath ?? StorageConfigManager.GetSnapshotPath(c, id),
                        storedEvents = EventsPreprocessor.EventTypesCorrect(chC.EventsTypesToStore)
                    })
                .ObserveOnSafe(ctx)
                .Subscribe(i =>
                    {
                        lock (_sync)
                        {
                            // The path and the types are replaced together under the lock, so
                            // ProcessSnapshot reads them as a matching pair.
                            _actualPath = i.snapPath;
                            _supportedTypes = i.storedEvents;
                        }
                    },
                    e => e.Log(),
                    _disposables);
        }

        public void SaveSnapshot(EventModelsCollection evnts)
        {
            // The join keeps events whose type is supported, so a collection is queued when any of
            // its events matches.
            if (evnts.Events.Join(_supportedTypes, e => e.EventType, t => t, (e, t) => e).Any())
            {
                lock (_sync)
                {
                    _events.Add(evnts);
                }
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
            string path;
            lock (_sync)
            {
                evnts = _events
                    .Where(i => i.Events.Length != 0)
                    .ToArray();
                _events.Clear();
                path = _actualPath;
                evnts.ForEach(i =>
                    {
                        // Types are filtered again at write time because they may have changed
                        // since queuing. For example, with types A and B in a collection and only
                        // A supported, the JPEG and one meta file for the A event are written.
                        var supEvents = i.Events.Join(_supportedTypes, e => e.EventType, t => t, (e, t) => e).ToArray();
                        if (supEvents.Length != 0)
                        {
                            // A failing write is logged, and the next collection is still tried.
                            try
                            {
                                SaveSnapshot(supEvents, frameInfo.Bytes, i.StorageSnapshotName, path);
                            }
                            catch (Exception ex)
                            {
                                ex.Log();
                            }
                        }
                    },
                    e => e.Log());
            }
        }

        public void Dispose()
        {
            _disposables.Dispose();
        }
    }
}
