/*
 * Holds the latest video frame as a managed byte array and turns it into WPF images on demand.
 * SetFrame copies a frame's plane bytes into that array under a shared lock, reuses the array
 * while the plane size stays the same, and raises the Changed flag. Each reader (GetBuffer,
 * GetImage, GetBitmapImage) takes the same lock, builds its output from the stored bytes and
 * dimensions, and clears the flag. Errors during copying or conversion go as text to the log
 * callback instead of being thrown, so a poller can check Changed to see whether a new frame
 * arrived since its last read.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Player.Pipe.PlayerPipes;
using UtilsWinApi;

namespace Player.Pipe.UiElements
{
    internal class BufferInfo : IDisposable
    {
        /// <summary>
        /// Frame snapshot returned by GetBuffer; its array is a fresh copy, so the caller may keep
        /// it while later frames overwrite the internal buffer.
        /// </summary>
        public struct ImgBuffer
        {
            public byte[] BackBuffer { get; set; }

            public int Stride { get; set; }
            public int Width { get; set; }
            public int Height { get; set; }
        }

        /// <summary>
        /// Guards the byte array, its dimensions and _changed between the thread delivering frames
        /// and the readers.
        /// </summary>
        private readonly object _sync = new object();
        private readonly Action<string> _frameLog;

        //backbuffer impl
        private byte[] BackBuffer { get; set; }
        private int Stride { get; set; }
        private int Width { get; set; }
        private int Height { get; set; }
        //bitmap
        private WriteableBitmap _imgSource;

        /// <summary>
        /// True once a stored frame has not yet been read; every Get method that produces output
        /// resets it.
        /// </summary>
        public bool Changed
        {
            get
            {
                lock (_sync)
                {
                    return _changed;
                }
            }
        }

        public BufferInfo(Action<string> frameLog)
        {
            _frameLog = frameLog;
        }

        bool _busy;
        bool _changed;
        public void SetFrame(OutputFrame buffer)
        {
            lock (_sync)
            {
                SetFrameUnsafe(buffer);
            }
        }

        /// <summary>
        /// Caller must hold _sync. The array is replaced only when the plane size changes, e.g.
        /// frames of 1920x1080 with stride 7680 keep reusing one 8,294,400-byte array.
        /// </summary>
        protected void SetFrameUnsafe(OutputFrame inf)
        {
            _busy = true;
            Stride = inf.Plane.stride;
            Width = inf.Width;
            Height = inf.Height;

            int size = inf.Plane.size;
            if (this.BackBuffer == null || this.BackBuffer.Length != size)
                this.BackBuffer = new byte[size];

            try
            {
                // Pinning keeps the array's address fixed while native memory is copied into it.
                var h = System.Runtime.InteropServices.GCHandle.Alloc(BackBuffer, System.Runtime.InteropServices.GCHandleType.Pinned);
                Win32API.CopyMemory(h.AddrOfPinnedObject(), inf.Plane.bytes, size);
                h.Free();
                // Set only after the copy completes, so a failed copy leaves the flag unchanged.
                _changed = true;
            }
            catch (Exception e)
            {
                _frameLog(e.ToString());
            }
            finally
            {
                _busy = false;
            }
        }

        public ImgBuffer GetBuffer()
        {
            ImgBuffer result = default;
            lock (_sync)
            {
                _busy = true;
                try
                {
                    if (BackBuffer != null)
                    {
                        // Copies the bytes so the caller does not share memory that the next
                        // SetFrame overwrites.
                        result.BackBuffer = new byte[BackBuffer.Length];
                        Array.Copy(BackBuffer, result.BackBuffer, BackBuffer.Length);
                        result.Width = Width;
                        result.Height = Height;
                        result.Stride = Stride;
                        _changed = false;
                    }
                }
                catch (Exception e)
                {
                    _frameLog(e.ToString());
                }
                finally
                {
                    _busy = false;
                }
            }
            return result;
        }

        public ImageSource GetImage()
        {
            lock (_sync)
            {
                _busy = true;
                try
                {
                    if (BackBuffer != null)
                    {
                        // The bitmap is kept across frames and recreated only when the frame size
                        // changes, so repeated calls return the same ImageSource instance.
                        if (_imgSource == null || _imgSource.Width != Width || _imgSource.Height != Height)
                        {
                            var palette = BitmapPalettes.WebPalette;
                            _imgSource = new WriteableBitmap(Width, Height, 96, 96, PixelFormats.Bgra32, palette);
                        }

                        // Reads Height rows of Stride bytes each from the start of BackBuffer.
                        _imgSource.WritePixels(new Int32Rect(0, 0, Width, Height), BackBuffer, Stride, 0, 0);
                        _changed = false;
                    }
                }
                catch (Exception e)
                {
                    _frameLog(e.ToString());
                }
                finally
                {
                    _busy = false;
                }
            }
            // Null until the first frame is stored; after a failed write this is the previously
            // built bitmap.
            return _imgSource;
        }

        /// <summary>
        /// Builds a new BitmapSource on each call from the stored bytes; returns null when no frame
        /// is stored or creation fails.
        /// </summary>
        public ImageSource GetBitmapImage()
        {
            lock (_sync)
            {
                _busy = true;
                try
                {
                    if (BackBuffer != null)
                    {
                        var pixelFormat = PixelFormats.Bgr32;
                        // Row length in bytes as stored with the frame, including any row padding.
                        var stride = Stride;
                        var src = BitmapSource.Create(Width, Height, 96, 96, pixelFormat, null, BackBuffer, stride);
                        _changed = false;
                        return src;
                    }
                }
                catch (Exception e)
                {
                    _frameLog(e.ToString());
                }
                finally
                {
                    _busy = false;
                }
                return null;
            }
        }

        /// <summary>
        /// Only drops the references; it does not take _sync.
        /// </summary>
        public void Dispose()
        {
            BackBuffer = null;
            _imgSource = null;
        }
    }
}
