/*
 * Wraps a native frame handle from ffmpegWrapper.dll. The pointer constructor reads the frame's
 * header (format, size, timestamp) into managed fields, along with the pointer, stride and size of
 * each plane. Convert asks native code for a copy in another pixel format at the same size and
 * wraps that copy. FrameToWriteableBitmap copies plane 0 of a BGRA frame into a frozen WPF bitmap.
 * Only wrappers created with the ownership flag destroy the native frame, on Dispose or at
 * finalization.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Media.Imaging;
using Player.Interfaces;

namespace Ffmpeg
{
    public class Frame1 : IFrame, IDisposable
    {
        /// <summary>
        /// True only when this wrapper owns the native frame; frames built with the pointer-only
        /// constructor keep false and never destroy it.
        /// </summary>
        private bool _disposable;

        [DllImport("kernel32.dll", EntryPoint = "CopyMemory")]
        public static extern void CopyMemory(IntPtr destination, IntPtr source, int length);

        public Frame1(IntPtr origin, PixelFormat format, bool disposable) : this(origin)
        {
            _disposable = disposable;
        }

        public IntPtr FramePtr => _framePtr;

        public void ChangeTimestamp(double stamp)
        {
            timestamp = stamp;
        }

        private IntPtr _framePtr = IntPtr.Zero;

        private double timestamp;
        private PixelFormat format;
        private int width;
        private int height;
        private Plane[] planes;
        private DateTime currentFileTime = DateTime.MaxValue;

        public double Timestamp => timestamp;
        public PixelFormat Format => format;
        public int Width { get { return width; } set { width = value; } }
        public int Height { get { return height; } set { height = value; } }

        public Plane[] Planes => planes;

        public DateTime CurrentFileTime
        {
            get { return currentFileTime; }
            set { currentFileTime = value; }
        }

        /// <summary>
        /// A zero pointer skips the header read, leaving planes null and width, height and
        /// timestamp at zero.
        /// </summary>
        public Frame1(IntPtr nativePtr)
        {
            _framePtr = nativePtr;

            if (_framePtr != IntPtr.Zero)
            {
                int format2, planesCount;

                PlayflowDll.Frame_GetHeader(_framePtr, out format2, out planesCount, out width, out height,
                    out timestamp);

                format = (PixelFormat) format2;

                // Counts outside 1..4, including zero or negative values, give an empty array; for
                // a count of 3, three planes are each filled by Frame_GetPlane.
                if (planesCount > 0 && planesCount <= 4)
                {
                    planes = new Plane[planesCount];

                    for (int i = 0; i < planesCount; i++)
                    {
                        planes[i] = new Plane();
                        PlayflowDll.Frame_GetPlane(_framePtr, i, out planes[i].bytes, out planes[i].stride,
                            out planes[i].size);
                    }
                }
                else
                {
                    planes = new Plane[0];
                }
            }
        }

        ~Frame1()
        {
            Dispose();
        }

        /// <summary>
        /// Zeroing the pointer after destruction makes repeated calls, including the one from the
        /// finalizer, do nothing.
        /// </summary>
        public void Dispose()
        {
            if (_disposable && _framePtr != IntPtr.Zero)
            {
                PlayflowDll.Frame_Destroy(_framePtr);
                _framePtr = IntPtr.Zero;
            }
        }

        public bool isValid()
        {
            return (FramePtr != IntPtr.Zero) && (Planes.Count() > 0) && (Planes[0].bytes != IntPtr.Zero);
        }

        /// <summary>
        /// Passes this frame's own width and height, so only the pixel format changes; returns null
        /// once the handle is zero, such as after an owned frame is disposed.
        /// </summary>
        public IFrame Convert(PixelFormat format, bool disposable = true)
        {
            if (_framePtr != IntPtr.Zero)
                return new Frame1(PlayflowDll.Frame_GetConvertedResizeCopy(_framePtr, (int) format, width, height),
                    format, disposable);

            return null;
        }

        /// <summary>
        /// For a 640x480 BGRA frame the back buffer is 640*4*480 = 1,228,800 bytes, and the copy
        /// length is plane 0's size as reported natively; freezing lets other threads read the
        /// bitmap.
        /// </summary>
        public WriteableBitmap FrameToWriteableBitmap()
        {
            if (Format != PixelFormat.BGRA)
                throw new ArgumentException("Frame has to be in BGRA format!");

            if (Planes.Count() == 0)
                throw new ArgumentException("Frame has to planes!");

            WriteableBitmap bitmap = new WriteableBitmap(Width, Height, 96d, 96d,
                System.Windows.Media.PixelFormats.Bgra32, null);
            CopyMemory(bitmap.BackBuffer, Planes[0].bytes, Planes[0].size);
            bitmap.Freeze();
            return bitmap;
        }
    }
}
