/*
 * Keeps one channel's snapshot-storage settings current and turns that channel's analytics event
 * packs into storage event packs for subscribers of ObserveStorageEvent. The constructor combines
 * the channel's storage config with the general storage config to track the snapshot folder and
 * the event types to store. Every incoming pack is split by event type against that list before it
 * is published. Config updates and event handling are both moved onto one static event-loop
 * scheduler, so the shared path and type list are written and read on the same thread. Helpers
 * read stored snapshots and write image and XML meta files into a folder.
 */
using Ixnotro.Common.Configs;
using Ixnotro.Common.Models;
using Ixnotro.Common.Types;
using Ixnotro.Common.Utils;
using Ixnotro.Storage.Configs;
using Ixnotro.Storage.Interfaces.Types;
using Loggers;
using System;
using System.IO;
using System.Linq;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Xml.Serialization;
using UtilsCommon;
using UtilsDisposables;

namespace Ixnotro.Storage.FileStorage
{
    internal class ChannelFileStorageManager : ConfigManagerBase<ChannelFileStorageManager>
    {
        private const string SnapshotExtension = "jpg";

        /// <summary>
        /// Share lets several subscribers use one subscription to the subject instead of each
        /// adding its own.
        /// </summary>
        public IObservable<StorageEventsPack> ObserveStorageEvent => _subjStorageEvents.Share();

        private readonly Id<ICoreChannelConfigModel> _id;
        private readonly ISubject<StorageEventsPack> _subjStorageEvents = new Subject<StorageEventsPack>();

        private readonly CompositeTrack _disposables = new CompositeTrack();
        private string _actualPath = "";
        /// <summary>
        /// Static, so every instance of this manager shares the same single event-loop thread.
        /// </summary>
        private static readonly IScheduler _ctx = new EventLoopScheduler();

        static ChannelFileStorageManager()
        {
        }

        public static ChannelFileStorageManager Get(Id<ICoreChannelConfigModel> id, BrandContract.IServiceResources resources, IObservable<AnalyticsEventsPack> observeEvents)
        {
            return Get(() => new ChannelFileStorageManager(id, resources, observeEvents));
        }

        private ChannelFileStorageManager(Id<ICoreChannelConfigModel> id, BrandContract.IServiceResources resources, IObservable<AnalyticsEventsPack> observeEvents)
        {
            _id = id;
            var cfgUpd = _disposables.AddNew(StorageConfigManager.Get()).ObserveConfig
                .Where(i => i.Previous != i.Current)
                .Select(i => i.Current).ObserveOnSafe(_ctx);

            // Captured local written by the config subscription and read by the events
            // subscription, both on _ctx; until the first combined config arrives it is empty.
            var eventsTypesToStore = new EventTypeModels[0];


            // CombineLatest emits only after both config streams have produced a changed value, so
            // before that _actualPath stays empty; a null channel archive path falls back to the
            // general snapshot path for this channel id.
            _disposables.AddNew(ChannelStorageConfigManager.Get(_id.ToString(), resources)).ObserveConfig
                .Where(i => i.Previous != i.Current)
                .Select(i => i.Current).ObserveOnSafe(_ctx)
                .CombineLatest(cfgUpd, (chC, c) => new { snapPath = chC.SnapshotsArchivePath ?? StorageConfigManager.GetSnapshotPath(c, _id.ToString()), eventsTypesToStore = chC.EventsTypesToStore })
                .ObserveOnSafe(_ctx)
                .Subscribe(
                    i =>
                    {
                        _actualPath = i.snapPath;
                        eventsTypesToStore = i.eventsTypesToStore;
                    },
                    e => LoggerEx.Log(e),
                    _disposables);

            observeEvents.ObserveOnSafe(_ctx)
                .Subscribe(it =>
                {
                    // Both sides are keyed by the integer event type, so events and the configured
                    // types are compared as ints.
                    var updRes = it.Events.UpdateJoin(eventsTypesToStore, i => (int)i.EventType, i => (int)i);
                    // Events in Common are stored with their snapshot, and conversion exceptions
                    // go to the logger.
                    var toAdd = updRes.Common.Select(i => CreateStorageModel(i.Item1, i.Item1.Snapshot), e => LoggerEx.Log(e)).ToArray();
                    // Events in ToRemove are still published, but with no media attached.
                    var toRemove = updRes.ToRemove.Select(i => CreateStorageModel(i, null), e => LoggerEx.Log(e)).ToArray();
                    var res = toAdd.Concat(toRemove).ToArray();

                    _subjStorageEvents.OnNext(new StorageEventsPack(_id, it.Counters, it.TypedCounters, res));
                }, e => LoggerEx.Log(e), _disposables);
        }

        /// <summary>
        /// Reads a file from the current snapshot folder; any failure, such as a missing file,
        /// returns null instead of throwing.
        /// </summary>
        public byte[] GetStoredSnapshot(string name)
        {
            try
            {
                return File.ReadAllBytes(Path.Combine(_actualPath, name));
            }
            catch
            {
                return null;
            }
        }

        private StorageEventModel CreateStorageModel(AnalyticsEvent ev, MediaStoragePack media)
        {
            // A missing Object gives number 0 and a null rectangle; a RectModel is flattened in
            // the order Left, Top, Right, Bottom.
            return new StorageEventModel(ev.EventType, ev.Origin, ev.SubOrigin, ev.Gender, ev.Age, ev.Speed,
                ev.Rule, ev.Object?.Num ?? 0,
                ev.Object?.Rect is RectModel rect ? new double[] { rect.Left, rect.Top, rect.Right, rect.Bottom } : null
                , ev.EventTime, ev.Record.Convert(), media?.Convert());
        }

        private void SaveSnapshot(AnalyticsEvent[] events, byte[] bytes, string snapName, string path)
        {
            // The image is saved as "<snapName>.jpg", and each event then gets its own meta file
            // beside it.
            ImageUtil.SaveImage(path, snapName + '.' + SnapshotExtension, bytes);

            events.ForEach(it => SaveMeta(path, it, snapName), e => LoggerEx.Log(e));
        }

        private void SaveMeta(string dir, AnalyticsEvent evnt, string snapName)
        {
            try
            {
                // File name is "<snapName>_<event number>.meta", and FileMode.Create overwrites an
                // existing file with that name.
                using (var file = new FileStream(Path.Combine(dir, $"{snapName}_{evnt.Number}.meta"), FileMode.Create, FileAccess.Write))
                {
                    var ser = new XmlSerializer(typeof(EventModel));
                    using (var sw = new StreamWriter(file))
                    {
                        ser.Serialize(sw, evnt.Model);
                        sw.Close();
                    }
                }
            }
            catch (Exception e)
            {
                // Serialization or IO errors are logged and not rethrown, so one failed meta file
                // does not stop the others.
                LoggerEx.Log(e);
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (!disposing)
                return;

            // Releases the config managers and subscriptions collected in _disposables; nothing is
            // done on the finalizer path.
            Release(_disposables);
        }
    }
}
