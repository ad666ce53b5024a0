/*
 * Receives decoded frames and, only when a snapshot manager has pending work, copies the frame
 * into managed memory, encodes it as a JPEG and hands the bytes to SnapshotsManager. TakeSnapshot
 * names and queues event collections, RequestSnapshot asks for a snapshot to send, and NewFrame
 * fulfils both on the next frame. One lock serializes all three calls. The constructor requests a
 * snapshot at once, so the first frame that yields pixels is also sent to the host.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows.Media.Imaging;
using BrandContract;
using Ffmpeg;
using Player.Contracts;
using Player.Interfaces;
using Player.Playback;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using System.Windows.Media;
using Ixnotro.Common.Models;
using Loggers;
using UtilsDisposables;
using UtilsWinApi;
using UtilsWpf;

namespace Player.Pipe.PlayerPipes.SnapshotProcessors
{
    internal class SnapshotProcessor : DisposableBase, ISnapshotModule, IFrameProcessor
    {
        private readonly IScheduler _ctx;
        private readonly object sync = new object();
        private readonly CompositeTrack _disposables = new CompositeTrack();
        private readonly SnapshotsManager _snapManager;

        public IObservable<byte[]> ObserveSnapshot => _snapManager.ObserveSnapshot;

        public SnapshotProcessor(string id, IScheduler ctx, ISnapshotHost snapshotHost, IServiceResources serviceResources,
            ISnapshotCriteria recCriteria)
        {
            _ctx = ctx;
            _snapManager = _disposables.AddNew(new SnapshotsManager(_ctx, id, snapshotHost, serviceResources, recCriteria));
            RequestSnapshot();
        }

        public EventModelsCollection TakeSnapshot(EventModelsCollection evnts)
        {
            // An empty collection is returned without names and is not queued.
            if (evnts.Events.Any())
            {
                // The recent-events file name comes from the first event's name, while storage
                // uses a UTC timestamp; both are kept on the collection for the managers to read
                // when the frame arrives.
                var snapName = evnts.Events.First().EventName;
                evnts.RecentSnapshotName = snapName;
                // The format yields 17 digits (4+2+2+2+2+2+3), down to milliseconds, so
                // collections taken within the same millisecond share a storage name.
                var time = DateTime.UtcNow;
                // Fields are zero-padded, so names are fixed width and distinct times give
                // distinct names.
                var storageSnapshotName = time.ToString("yyyyMMddHHmmssfff", CultureInfo.InvariantCulture);
                evnts.StorageSnapshotName = storageSnapshotName;
                lock (sync)
                {
                    _snapManager.SaveSnapshot(evnts);
                }
            }

            return evnts;
        }

        public void RequestSnapshot()
        {
            lock (sync)
            {
                _snapManager.RequestSnapshot();
            }
        }

        public bool NewFrame(IntPtr input, Action<Exception> onErr)
        {
            try
            {
                lock (sync)
                {
                    // Checking inside the lock skips the costly copy and encode for frames that
                    // nobody asked for.
                    if (!_snapManager.CheckSnapshotRequested())
                        return true;
                    // A null copy means the converted frame had no pixel data; the requests stay
                    // pending and the next frame is tried.
                    using (var fr = GetFrameCopy(input))
                    {
                        if (fr == null)
                            return true;
                        // Freezing makes the bitmap immutable so the encoder can read it from any
                        // thread.
                        var image = BitmapSource.Create(fr.OriginWidth, fr.OriginHeight, 96, 96, PixelFormats.Bgra32,
                            null, fr.Bytes,
                            fr.Stride);
                        image.Freeze();
                        var bytes = SendSnapshotHelper.CreateJpegBuffer(image);
                        using (var info = new FrameInfo { Bytes = bytes })
                        {
                            _snapManager.ProcessSnapshot(info);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                onErr(ex);
            }

            // Returns true on every path, including after an error has been reported through
            // onErr.
            return true;
        }

        private static OutputFrame GetPlane(IntPtr framePtr, int count, int width, int height, double timestamp)
        {
            var plane = new Plane();
            // Planes are queried in order and the first one with a non-zero size is used; if all
            // are empty, the caller sees size 0 and treats the frame as empty.
            for (var i = 0; i < count; i++)
            {
                PlayflowDll.Frame_GetPlane(framePtr, i, out plane.bytes, out plane.stride, out plane.size);
                if (plane.size != 0)
                    break;
            }

            return new OutputFrame(width, height, plane, timestamp);
        }

        private static unsafe FrameInfo GetFrameCopy(IntPtr input)
        {
            using (var disposables = new CompositeTrack())
            {
                PlayflowDll.Frame_GetHeader(input, out int p, out int count, out int width, out int height,
                    out double timestamp);

                var outputPtr = PlayflowDll.Frame_GetConvertedResizeCopy(input, (int) Player.Interfaces.PixelFormat.BGRA,
                    width, height);
                var frame = GetPlane(outputPtr, count, width, height, timestamp);
                // Frame_Destroy runs when the using block ends, including on the null return, so
                // the pixels must be copied before this method returns.
                disposables.Add(Disposable.Create(() => PlayflowDll.Frame_Destroy(outputPtr)));

                if (frame.Plane.size == 0)
                    return null;
                var ret = new FrameInfo {OriginWidth = width, OriginHeight = height};
                ret.Bytes = new byte[frame.Plane.size];
                // Pinning the managed array lets memcpy write into it; the copy stays valid after
                // the native frame is destroyed.
                fixed (byte* dstBytes = ret.Bytes)
                {
                    Win32API.memcpy((IntPtr) dstBytes, frame.Plane.bytes, (uint) frame.Plane.size);
                }

                ret.Width = frame.Width;
                ret.Height = frame.Height;
                ret.Stride = frame.Plane.stride;
                ret.Size = frame.Plane.size;
                ret.Timestamp = frame.Timestamp;
                return ret;
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (!disposing)
                return;
            _disposables.Dispose(e => e.Log());
        }
    }
}
