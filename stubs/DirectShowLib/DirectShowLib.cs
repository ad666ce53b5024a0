// Stand-in for DirectShowLib, which no registry here serves: the capture-device calls of 021
// WebCamManager, answered from Video4Linux. Devices are the /dev/video* nodes that offer capture
// formats, named from /sys/class/video4linux/*/name; a device's media types are the frame sizes of
// each of its pixel formats (VIDIOC_ENUM_FMT, VIDIOC_ENUM_FRAMESIZES).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;

namespace DirectShowLib
{
    public static class FilterCategory
    {
        public static readonly Guid VideoInputDevice = new Guid("860BB310-5D01-11d0-BD3B-00A0C911CE86");
    }

    public static class PinCategory
    {
        public static readonly Guid Capture = new Guid("fb6c4281-0353-11d1-905f-0000c0cc16ba");
    }

    public class DsDevice
    {
        const string SysDir = "/sys/class/video4linux";

        public string Name { get; }
        public string DevicePath { get; }
        /// <summary>Device node the capture filter is opened on.</summary>
        public string Mon => DevicePath;

        DsDevice(string name, string devicePath)
        {
            Name = name;
            DevicePath = devicePath;
        }

        public static DsDevice[] GetDevicesOfCat(Guid category)
        {
            if (category != FilterCategory.VideoInputDevice || !Directory.Exists(SysDir))
                return new DsDevice[0];
            return Directory.GetDirectories(SysDir).OrderBy(d => d)
                .Select(d => new DsDevice(File.ReadAllText(Path.Combine(d, "name")).Trim(), "/dev/" + Path.GetFileName(d)))
                .Where(d => V4l2.FrameSizes(d.DevicePath, true).Count > 0)
                .ToArray();
        }
    }

    public interface IBaseFilter
    {
    }

    public interface IPin
    {
        int EnumMediaTypes(out IEnumMediaTypes ppEnum);
    }

    public interface IEnumMediaTypes
    {
        int Next(int cMediaTypes, AMMediaType[] ppMediaTypes, out int pcFetched);
    }

    public interface IFilterGraph2
    {
        int AddSourceFilterForMoniker(string pMoniker, object pCtx, string lpcwstrFilterName, out IBaseFilter ppFilter);
    }

    public class FilterGraph : IFilterGraph2
    {
        public int AddSourceFilterForMoniker(string pMoniker, object pCtx, string lpcwstrFilterName, out IBaseFilter ppFilter)
        {
            ppFilter = new CaptureFilter(pMoniker);
            return 0;
        }
    }

    public static class DsFindPin
    {
        /// <summary>A capture filter has one pin, its capture pin.</summary>
        public static IPin ByCategory(IBaseFilter vSource, Guid pinCategory, int iIndex) =>
            pinCategory == PinCategory.Capture && iIndex == 0 ? vSource as IPin : null;
    }

    public class AMMediaType
    {
        public IntPtr formatPtr;
        public int formatSize;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct BitmapInfoHeader
    {
        public int Size;
        public int Width;
        public int Height;
        public short Planes;
        public short BitCount;
        public int Compression;
    }

    [StructLayout(LayoutKind.Sequential)]
    public class VideoInfoHeader
    {
        public BitmapInfoHeader BmiHeader;
    }

    class CaptureFilter : IBaseFilter, IPin
    {
        readonly string _device;

        public CaptureFilter(string device)
        {
            _device = device;
        }

        public int EnumMediaTypes(out IEnumMediaTypes ppEnum)
        {
            ppEnum = new MediaTypes(V4l2.FrameSizes(_device, false));
            return 0;
        }
    }

    /// <summary>
    /// Hands out one VideoInfoHeader at a time in a format block of its own, which the caller frees
    /// with DsUtils.FreeAMMediaType; after the last one Next returns S_FALSE and sets the slot to null.
    /// </summary>
    class MediaTypes : IEnumMediaTypes
    {
        readonly List<BitmapInfoHeader> _formats;
        readonly int _size = Marshal.SizeOf(typeof(VideoInfoHeader));
        int _pos;

        public MediaTypes(List<BitmapInfoHeader> formats)
        {
            _formats = formats;
        }

        public int Next(int cMediaTypes, AMMediaType[] ppMediaTypes, out int pcFetched)
        {
            if (_pos >= _formats.Count)
            {
                ppMediaTypes[0] = null;
                pcFetched = 0;
                return 1;
            }
            var block = Marshal.AllocCoTaskMem(_size);
            Marshal.StructureToPtr(new VideoInfoHeader { BmiHeader = _formats[_pos++] }, block, false);
            ppMediaTypes[0] = new AMMediaType { formatPtr = block, formatSize = _size };
            pcFetched = 1;
            return 0;
        }
    }

    public static class DsUtils
    {
        /// <summary>Frees the media type's format block.</summary>
        public static void FreeAMMediaType(AMMediaType mt)
        {
            if (mt.formatPtr != IntPtr.Zero)
                Marshal.FreeCoTaskMem(mt.formatPtr);
            mt.formatPtr = IntPtr.Zero;
            mt.formatSize = 0;
        }
    }

    static class V4l2
    {
        const int O_RDWR = 2;
        const uint VIDIOC_ENUM_FMT = 0xC0405602;        // struct v4l2_fmtdesc, 64 bytes
        const uint VIDIOC_ENUM_FRAMESIZES = 0xC02C564A; // struct v4l2_frmsizeenum, 44 bytes
        const int V4L2_BUF_TYPE_VIDEO_CAPTURE = 1;
        const int V4L2_FRMSIZE_TYPE_DISCRETE = 1;

        [DllImport("libc", SetLastError = true)]
        static extern int open(string path, int flags);

        [DllImport("libc")]
        static extern int close(int fd);

        [DllImport("libc", SetLastError = true)]
        static extern int ioctl(int fd, UIntPtr request, byte[] arg);

        /// <summary>
        /// Frame sizes of every capture pixel format; a stepwise or continuous format gives its
        /// largest size. With firstOnly the scan stops at the first size found.
        /// </summary>
        public static List<BitmapInfoHeader> FrameSizes(string device, bool firstOnly)
        {
            var res = new List<BitmapInfoHeader>();
            int fd = open(device, O_RDWR);
            if (fd < 0) return res;
            try
            {
                var fmt = new byte[64];
                for (int i = 0; !(firstOnly && res.Count > 0); i++)
                {
                    Array.Clear(fmt, 0, fmt.Length);
                    BitConverter.GetBytes(i).CopyTo(fmt, 0);
                    BitConverter.GetBytes(V4L2_BUF_TYPE_VIDEO_CAPTURE).CopyTo(fmt, 4);
                    if (ioctl(fd, new UIntPtr(VIDIOC_ENUM_FMT), fmt) < 0) break;
                    int pixelFormat = BitConverter.ToInt32(fmt, 44);
                    var size = new byte[44];
                    for (int j = 0; ; j++)
                    {
                        Array.Clear(size, 0, size.Length);
                        BitConverter.GetBytes(j).CopyTo(size, 0);
                        BitConverter.GetBytes(pixelFormat).CopyTo(size, 4);
                        if (ioctl(fd, new UIntPtr(VIDIOC_ENUM_FRAMESIZES), size) < 0) break;
                        bool discrete = BitConverter.ToInt32(size, 8) == V4L2_FRMSIZE_TYPE_DISCRETE;
                        res.Add(new BitmapInfoHeader
                        {
                            Size = Marshal.SizeOf(typeof(BitmapInfoHeader)),
                            Width = BitConverter.ToInt32(size, discrete ? 12 : 16),
                            Height = BitConverter.ToInt32(size, discrete ? 16 : 28),
                            Planes = 1,
                            BitCount = BitCount(pixelFormat),
                            Compression = pixelFormat
                        });
                        if (!discrete) break;
                    }
                }
            }
            finally
            {
                close(fd);
            }
            return res;
        }

        /// <summary>Bits per pixel DirectShow reports for the format: compressed formats count as 24.</summary>
        static short BitCount(int fourcc)
        {
            switch (new string(BitConverter.GetBytes(fourcc).Select(b => (char)b).ToArray()))
            {
                case "GREY": return 8;
                case "NV12": case "NV21": case "YU12": case "YV12": return 12;
                case "MJPG": case "JPEG": case "H264": case "RGB3": case "BGR3": return 24;
                case "RGB4": case "BGR4": case "AR24": case "XR24": return 32;
                default: return 16;
            }
        }
    }
}
