/*
 * Watches a folder for .avi files and reports them as one stream: first a snapshot of the matching
 * files already there, then additions, changes and removals as they happen. Shell reads run on a
 * single event-loop thread owned by the instance. Results come back on the synchronization context
 * that was current when the stream was built. Added and changed files are described by GetFileInfo
 * and kept only if their date passes Validate.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;
using System.Threading;
using Ixnotro.Common.Models;
using Ixnotro.Common.Ui.Control.VideoFilesList.Models;
using Ixnotro.Common.Ui.Results;
using Loggers;
using Microsoft.WindowsAPICodePack.Shell;
using UtilsCommon;
using UtilsDisposables;
using UtilsWinApi;

namespace Ixnotro.Common.Ui.Control.VideoFilesList
{
    internal class VideoArchiveWatcher : DisposableBase
    {
        void Match(ArchiveFileDescriptor [] initial,
                           ArchiveFileDescriptor added, ArchiveFileDescriptor changed, string removed)
        {

        }

        private readonly CompositeTrack _disposables =
            new CompositeTrack();


        private readonly CompositeTrack _syncDisp =
            new CompositeTrack();

        /// <summary>
        /// EventLoopScheduler uses one thread, so shell reads from every stream run one at a time
        /// and off the caller's thread.
        /// </summary>
        private readonly IScheduler _syncCtx;
        private readonly IArchiveDataProvider _archProvider;

        public VideoArchiveWatcher(IArchiveDataProvider iarchProvider):
            base(null)
        {
            _archProvider = iarchProvider;

            _disposables.Add(_syncDisp);

            _syncCtx = new EventLoopScheduler();
        }

        /// <summary>
        /// The start time comes from path + ".meta" when that file exists, with its StartTime
        /// converted to local time and its Duration kept separately. Otherwise it is the shell
        /// creation date, or the current time when that is missing.
        /// </summary>
        private ArchiveFileDescriptor GetFileInfo(string path)
        {
            ArchiveFileDescriptor res;
            // Create a ShellFile object
            using (var so = ShellFile.FromFilePath(path))
            {
                var width = 9;
                var height = 16;
                var metadataPath = path + ".meta";
                var timestamp = DateTime.Now;
                var mdlDuration = 0;
                if (File.Exists(metadataPath))
                {
                    var metadata = new FileInfo(metadataPath).Deserialize<RecordingMetadata>();
                    
                    timestamp = metadata.StartTime.ToLocalTime();
                    mdlDuration = metadata.Duration;
                }
                else
                {

                    timestamp = so.Properties.System.DateCreated?.Value ?? DateTime.Now;

                }

                // The shell media duration is counted in 100-nanosecond units, so dividing by
                // 10,000,000 gives whole seconds, truncated: 1,234,567,890 becomes 123, and a
                // missing value gives 0.
                var duration = (int) ((so.Properties.System.Media?.Duration?.Value ?? 0) / 10000000);

                res = new ArchiveFileDescriptor(
                    so.Name,
                    so.Path,
                    timestamp,
                    duration,
                    mdlDuration,
                    height, 
                    width);
            }
            return res;
        }


        /// <summary>
        /// Each call creates its own FileSystemWatcher, which FinallySafe disposes when the
        /// returned stream ends or is unsubscribed.
        /// </summary>
        public IObservable<Results.VideoArchiveWatcher.Result> Start(string path, DateFilterModel time)
        {
            var d = new CompositeTrack();

            var watcher = d.AddNew(new FileSystemWatcher(path));
            watcher.Filter = "*.avi";
            watcher.EnableRaisingEvents = true;

            // SynchronizationContext.Current is read when Start runs, so results return to the
            // caller's context, not the subscriber's.
            var changed = Observable.FromEventPattern<FileSystemEventHandler, FileSystemEventArgs>(
                    h => watcher.Changed += h,
                    h => watcher.Changed -= h)
                .ObserveOnSafe(_syncCtx)
                .Select(it => GetFileInfo(it.EventArgs.FullPath), e => LoggerEx.Log(e))
                .Where(i => Validate(i.Date,time))
                .ObserveOnSafe(SynchronizationContext.Current)
                ;

            

            //The FileSystemWatcher.Deleted event MAY not fire when a file or directory is deleted
            // at the same time as application shutdown
            var deleted = Observable.FromEventPattern<FileSystemEventHandler, FileSystemEventArgs>(
                    h => watcher.Deleted += h,
                    h => watcher.Deleted -= h)
                .Select(it => it.EventArgs.FullPath, e => LoggerEx.Log(e))
                .ObserveOnSafe(SynchronizationContext.Current)
                ;

            var created = Observable.FromEventPattern<FileSystemEventHandler, FileSystemEventArgs>(
                    h => watcher.Created += h,
                    h => watcher.Created -= h)
                .ObserveOnSafe(_syncCtx)
                .Select(it => GetFileInfo(it.EventArgs.FullPath), e => LoggerEx.Log(e))
                .Where(i => Validate(i.Date, time))
                .ObserveOnSafe(SynchronizationContext.Current)
                ;

            // The snapshot is taken eagerly, newest first. It uses file-system creation times
            // rather than shell or .meta data, and sets duration to 0.
            var initial = Directory.EnumerateFiles(path, "*.avi")
                .Select(f => new FileInfo(f))
                .Where(i => Validate(i.CreationTime, time))
                .OrderByDescending(i => i.CreationTime)
                .Select(fi => new ArchiveFileDescriptor(fi.Name, fi.FullName, fi.CreationTime,  0, 0,16,9)).ToArray()
                ;
            // Removals carry only the full path and skip both the event-loop hop and the date
            // filter. StartWith emits the snapshot before any live event.
            IObservable<Results.VideoArchiveWatcher.Result> res = Results.VideoArchiveWatcher.Result.Merge(
                created.Select(Results.VideoArchiveWatcher.Result.ReturnWithAdded),
                    deleted.Select(Results.VideoArchiveWatcher.Result.ReturnWithRemoved),
                    changed.Select(Results.VideoArchiveWatcher.Result.ReturnWithChanged))
                .StartWith(Results.VideoArchiveWatcher.Result.ReturnWithInitial(initial))
                .FinallySafe(d.Dispose,e => LoggerEx.Log(e));
                
            return res;
        }

        /// <summary>
        /// Both bounds are inclusive. A missing From accepts any earlier time. A missing To means
        /// one minute past now, so at 10:00 a file stamped 10:00:30 passes but one stamped 10:02
        /// does not.
        /// </summary>
        private bool Validate(DateTime time, DateFilterModel model)
        {
            var from = model.From ?? DateTime.MinValue;
            var to = model.To ?? DateTime.Now + TimeSpan.FromMinutes(1);

            return time >= from && time <= to;
        }


        public IObservable<ArchiveFileDescriptor> RunFieInfoTask(string path)
        {
           return Observable.Return<string>(path)
                .ObserveOnSafe(_syncCtx)
                .Select(GetFileInfo, e=> LoggerEx.Log(e))
                .ObserveOnSafe(SynchronizationContext.Current);
        }

        /// <summary>
        /// The bitmap, shell object and stream are disposed before the copied BMP bytes reach the
        /// caller's context.
        /// </summary>
        public IObservable<byte[]> RunThumbnailTask(string path)
        {
            return Observable.Return(path)
                .ObserveOnSafe(_syncCtx)
                .Select(p =>
                {
                    // Create a ShellFile object
                    using (var sf = ShellFile.FromFilePath(p))
                    {
                        using (var b = sf.Thumbnail.Bitmap)
                        {
                            using (var memoryStream = new MemoryStream())
                            {

                                b.Save(memoryStream, ImageFormat.Bmp);

                                return memoryStream.ToArray();
                            }
                        }
                    }
                }, e => LoggerEx.Log(e))
                .ObserveOnSafe(SynchronizationContext.Current);
        }

        /// <summary>
        /// The scheduler is disposed after the tracked resources.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (!disposing)
                return;

            _disposables.Dispose(e => LoggerEx.Log(e));
            (_syncCtx as IDisposable)?.Dispose();
        }
    }
}
