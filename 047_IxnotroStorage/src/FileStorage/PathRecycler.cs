/*
 * Keeps a media folder within a size quota, deleting its oldest files first and reporting what it
 * removed. Every few seconds the newest channel settings (folder path and quota in megabytes) are
 * read on one private event-loop thread. The folder's size is compared with the lesser of the
 * quota and what the drive could hold, and RemoveLatest deletes the oldest files when the folder
 * is over that limit. After every six checks, the oldest remaining creation time is published.
 */
using Ixnotro.Common.Types;
using IWshRuntimeLibrary;
using Loggers;
using System;
using System.IO;
using System.Linq;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Runtime.InteropServices;
using UtilsCommon;
using UtilsDisposables;

namespace Ixnotro.Storage.FileStorage
{
    public class PathRecycler : DisposableBase
    {
        #region Const

        /// <summary>
        /// Seconds between checks; a check starts only once obsdata has produced a value.
        /// </summary>
        private const int    Delay       = 6;
        private const double Mb          = 1048576d;
        /// <summary>
        /// Ten mebibytes of extra room cleared beyond the limit, so a folder at the limit isn't
        /// trimmed again on the next tick.
        /// </summary>
        private const double MinFreeSpace = 10485760d;
        #endregion

        private readonly ISubject<MediaStoragePack[]> _subjRemovedMedia = new Subject<MediaStoragePack[]>();
        private readonly ISubject<DateTime> _subjOldest = new Subject<DateTime>();
        private readonly CompositeTrack _disposables = new CompositeTrack();

        private readonly MimeType _mtype;
        private readonly IScheduler _ctx;
        private readonly FileSystemObject _fso;
        public PathRecycler(MimeType mtype, IObservable<ChannelDataModel> obsdata)
        {
            _ctx = new EventLoopScheduler();
            _mtype = mtype;
            _fso = new FileSystemObject();
            Observable.Interval(TimeSpan.FromSeconds(Delay))
                .CombineLatest(obsdata, (_,m) => m)
                .ObserveOnSafe(_ctx)
                .DoSafe(it =>
               {
                   double sizeWas = 0;
                   // sizeWas stays zero, so sizeDelta equals the full folder size.
                   double sizeNow = (double)_fso.GetFolder(it.Path).Size;
                   double sizeDelta = sizeNow - sizeWas;

                   var d = new DriveInfo(it.Path);
                   long free = d.AvailableFreeSpace;
                   // With a 100 MB quota, a 120 MB folder and 1 GB free, the limit is min(1144 MB,
                   // 100 MB) = 100 MB.
                   double accessibleSize = Math.Min(sizeNow + free, it.Size * Mb);
                   RemoveLatest(it.Path, accessibleSize, sizeDelta, free);
               }, e => e.Log())
                .Buffer(6)
                .ObserveOnSafe(_ctx)
                .Where(it => it.Count > 0, e => e.Log())
                .Subscribe(it =>
                {
                    // If the folder has no files, this is default(DateTime).
                    var dt = Directory.GetFiles(it.LastOrDefault().Path)
                    .Select(i => System.IO.File.GetCreationTime(i))
                    .OrderBy(i => i)
                    .FirstOrDefault();

                    _subjOldest.OnNext(dt);
                }, e => e.Log(), _disposables);
        }

        private void RemoveLatest(string path, double maxSize, double actualSize, double availableSize)
        {
            try
            {
                double availableSpace = maxSize;

                if (availableSpace >= actualSize)
                    return;

                // Continuing the example, 120 + 10 - 100 gives 30 MB to delete.
                double sizeToDel = actualSize + MinFreeSpace - availableSpace;
                if (sizeToDel < 0)
                    return;

                double acc = 0;
                var results = Directory
                            .EnumerateFiles(path)
                            .Select(i => new FileInfo(i))
                            .OrderBy(i=>i.CreationTimeUtc).ToList();

                if (results.Count == 0)
                    return;

                // Files are taken oldest first while the running total stays below sizeToDel. The
                // first file is always added, and DistinctBy drops it if TakeWhile already took
                // it, so at least one file is removed.
                var files = results.TakeWhile(f => { acc += f.Length; return acc < sizeToDel; })
                                   .ToArray()
                                   .StartWith(results.FirstOrDefault())
                                   .DistinctBy(i => i.FullName).ToArray();

                // Each failed delete is logged and the rest go on; the report still lists every
                // chosen file. The media index is taken from the name without extension, as the
                // stored rows were indexed.
                files.ForEach(i => i.Delete(), e => e.Log());
                // The report goes out on the scheduler thread that ran the check.
                _subjRemovedMedia.OnNext(files.Select(i => new MediaStoragePack(_mtype, Path.GetFileNameWithoutExtension(i.Name), i.CreationTimeUtc)).ToArray());
            }
            catch (Exception fi)
            {
                fi.Log();
            }
        }

        private void Release()
        {
            try
            {
                // Subscriptions are stopped before the COM object is released, so no check uses
                // _fso after release.
                _disposables.Dispose();
                Marshal.FinalReleaseComObject(_fso);
            }
            catch (Exception ex)
            {
                ex.Log();
            }
        }

        #region Properties
        public IObservable<MediaStoragePack[]> ObservableRemovedMedia => _subjRemovedMedia;
        /// <summary>
        /// Subscribers get values on the same event-loop thread the checks run on.
        /// </summary>
        public IObservable<DateTime> ObservableOldest => _subjOldest.ObserveOnSafe(_ctx);
        #endregion

        #region DisposableBase
        protected override void Dispose(bool disposing)
        {
            // Cleanup runs only on an explicit Dispose.
            if (!disposing)
                return;

            Release();
        }
        #endregion
    }
}
