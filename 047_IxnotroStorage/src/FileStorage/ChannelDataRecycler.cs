/*
 * Sets up the cleanup of one channel's snapshot and recording folders. It joins three
 * configuration streams: the global root paths, the channel's own archive paths and sizes, and the
 * recording chunk size. From these it builds a ChannelDataModel stream for each folder and hands
 * it to a PathRecycler. The recyclers' removal reports are merged and tagged with the channel id.
 * Their oldest-file times are reduced to one cutoff. The channel config and both model streams are
 * delivered on one private event-loop thread, and Dispose releases the subscriptions before that
 * thread.
 */
using System;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using BrandContract;
using Loggers;
using Ixnotro.Common.Configs;
using Ixnotro.Common.Types;
using Ixnotro.Core.Configs;
using Ixnotro.Core.Interfaces;
using Ixnotro.Core.Interfaces.Records;
using Ixnotro.Storage.Configs;
using UtilsCommon;
using UtilsDisposables;

namespace Ixnotro.Storage.FileStorage
{
    /// <summary>
    /// Owns the config managers, the subscriptions, both PathRecyclers and the event-loop thread.
    /// </summary>
    internal class ChannelDataRecycler : DisposableBase
    {
        private readonly CompositeTrack _disposables = new CompositeTrack();
        /// <summary>
        /// A single dedicated thread, so RemoveMedia updates and new folder models reach their
        /// consumers one at a time and in order.
        /// </summary>
        private readonly EventLoopScheduler _ctx;

        public IObservable<ChanIdValueRecord<MediaStoragePack[]>> ObserveRemoveMedia { get; }
        public IObservable<ChanIdValueRecord<DateTime>> ObserveOlder { get; }
        /// <summary>
        /// Set inside the snapshot combiner; null until both the global snapshot root and the
        /// channel config have emitted.
        /// </summary>
        public string SnapshotPath { get; private set; }
        public string RecordingsPath { get; private set; }
        /// <summary>
        /// Mirrors RemoveMediaOnDelete from the channel storage config and is written only on _ctx;
        /// false until the first config arrives.
        /// </summary>
        public bool RemoveMedia { get; private set; }

        public ChannelDataRecycler(Id<ICoreChannelConfigModel> chanId, IServiceResources resources)
        {
            var key = chanId;
            _ctx = new EventLoopScheduler();
            var scnfg = _disposables.AddNew(StorageConfigManager.Get());
            var crcnf = _disposables.AddNew(RecordingConfigManager.Get($"{key}"));
            // Only the recording model uses the chunk size; snapshots use a fixed chunk of 1.
            var chunkSize = crcnf.ObserveConfig.Select(i => i.Current.ChunkSize);
            // Blank roots are dropped, so CombineLatest keeps the last usable root instead of
            // deriving a folder from an empty path.
            var snap = scnfg.ObserveConfig.Select(i => i.Current.SnapshotPath).Where(i => !string.IsNullOrWhiteSpace(i));
            var recp = scnfg.ObserveConfig.Select(i => i.Current.RecordingPath).Where(i => !string.IsNullOrWhiteSpace(i));
            var scnf = _disposables.AddNew(ChannelStorageConfigManager.Get($"{key}", resources));
            scnf.ObserveConfig.ObserveOnSafe(_ctx)
                .Subscribe(it =>
                           {
                               RemoveMedia = it.Current.RemoveMediaOnDelete;
                           }, e => LoggerEx.Log(e), _disposables);
            var chSConf = scnf.ObserveConfig.Select(i => i.Current);
            var chRConf = scnf.ObserveConfig.Select(i => i.Current);
            // This emits only after both inputs have produced a value, then again on each change
            // of either. A non-null SnapshotsArchivePath on the channel wins; otherwise the folder
            // is derived from the global root and the channel key.
            var ch_dat_snap = snap.CombineLatest(chSConf, (com, chconf) =>
                                                          {
                                                              // On an exception the error is logged and a null
                                                              // model is emitted, so the snapshot stream keeps
                                                              // running.
                                                              try
                                                              {
                                                                  SnapshotPath = chconf.SnapshotsArchivePath ?? StorageConfigManager.GetChannelPath(com, $"{key}");
                                                                  return new ChannelDataModel(SnapshotPath, chconf.SnapshotArchiveSize, 1);
                                                              }
                                                              catch (Exception e)
                                                              {
                                                                  e.Log();
                                                              }
                                                              return null;
                                                          }).ObserveOnSafe(_ctx);
            // This waits for the recording root, the channel config and the chunk size. The
            // channel's VideoArchivePath overrides the derived folder. This selector has no
            // try/catch, so an exception reaches subscribers as an error.
            var ch_dat_rec = recp.CombineLatest(chRConf, chunkSize, (com, chconf, chunk) =>
                                                                {
                                                                    RecordingsPath = chconf.VideoArchivePath ?? StorageConfigManager.GetChannelPath(com, $"{key}");
                                                                    return new ChannelDataModel(RecordingsPath, chconf.VideoArchiveSize, chunk);
                                                                })
                                        .ObserveOnSafe(_ctx);
            // Snapshots are recycled as Image and recordings as Video, each in its own folder.
            var snapshotRecycler = _disposables.AddNew(new PathRecycler(MimeType.Image, ch_dat_snap));
            var recordingRecycler = _disposables.AddNew(new PathRecycler(MimeType.Video, ch_dat_rec));
            // Removals from either folder flow into one stream. The channel id, given as a
            // one-value stream, is attached to each removed batch.
            ObserveRemoveMedia = Observable.Merge(snapshotRecycler.ObservableRemovedMedia, recordingRecycler.ObservableRemovedMedia)
                                           .CombineLatestRight(Observable.Return(chanId), (val, dat) => new { val, dat })
                                           .Select(i => new ChanIdValueRecord<MediaStoragePack[]>(i.dat, i.val));
            // Rows go only where neither folder keeps media as old: the earlier of the two folders'
            // oldest files, an empty folder (MinValue) keeping nothing.
            ObserveOlder = Observable.CombineLatest(snapshotRecycler.ObservableOldest, recordingRecycler.ObservableOldest, (s, v) => s == DateTime.MinValue || (v != DateTime.MinValue && v < s) ? v : s).Select(i => new ChanIdValueRecord<DateTime>(chanId, i));
        }

        /// <summary>
        /// Only the managed path releases anything.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (!disposing)
            {
                return;
            }
            // Subscriptions and recyclers are released before the scheduler thread, so no queued
            // work is left targeting a disposed thread.
            _disposables.Dispose(e => e.Log());
            _ctx.Dispose(e => e.Log());
        }
    }
}
