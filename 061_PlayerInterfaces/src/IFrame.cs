/*
 * Declares the frame contract: the size, time, pixel format and planes of one image, with
 * conversion to another format or to a WPF bitmap.
 */
using System;
using System.Windows.Media.Imaging;

namespace Player.Interfaces
{
    public interface IFrame : IDisposable
    {
        int Width { get; set; }
        int Height { get; set; }
        DateTime CurrentFileTime { get; set; }
        double Timestamp { get; }
        PixelFormat Format { get; }
        Plane[] Planes { get; }
        IntPtr FramePtr { get; }
        IFrame Convert(PixelFormat pformat, bool disposable = true);
        bool isValid();
        WriteableBitmap FrameToWriteableBitmap();
    }
}
