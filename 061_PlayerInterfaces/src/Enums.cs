/*
 * Defines the shared codes and callback shapes the player exchanges: a two-value Bool, the video
 * state of a channel, the Result codes that callbacks return, a list of pixel formats, and the
 * Plane that describes one image plane. Several enums give more than one name to the same number.
 * Those names compare equal and cannot both appear as case labels in one switch, and ToString may
 * return either name for the shared value. Where no value is written, the number comes from
 * declaration order, so reordering members changes what a stored or exchanged value means.
 */
using System;

namespace Player.Interfaces
{
    /// <summary>
    /// False and True are written out as 0 and 1, so their numbers do not depend on member order.
    /// </summary>
    [Serializable]
    public enum Bool
    {
        False = 0,
        True = 1
    }
    /// <summary>
    /// Takes two raw pointers and reports the outcome as a Result code.
    /// </summary>
    public delegate Result Destination_callback(IntPtr frame, IntPtr ud);

    /// <summary>
    /// Normal through Disabled take 0 to 5 from their order; the aliases add no new numbers, and
    /// Enabled resumes at 6.
    /// </summary>
    [Serializable]
    public enum EVideoState
    {
        Normal,
        NoSignal,
        SetSourceError,
        PasswordRequest,
        InternalError,
        Disabled,
        // Names the playback states use; each stands for the member above with the same meaning.
        FramesNormal = Normal,
        NoSignalStream = NoSignal,
        StreamSetSourceError = SetSourceError,
        Unauthorized = PasswordRequest,
        StreamInternalError = InternalError,
        SwitchOffState = Disabled,
        // Channel states of the player window and its subscription.
        Enabled = 6,
        Active = 7,
        Recording = 8,
        NotHaveSubscription = 9,
        // No state reported yet.
        Unknown = 10,
    }


    /// <summary>
    /// Works like Destination_callback, but output is passed by ref, so the callee can replace the
    /// pointer the caller sees after the call returns.
    /// </summary>
    public delegate Result Workflow_callback(IntPtr input, ref IntPtr output, IntPtr ud);

    /// <summary>
    /// Ok and True are both 1 and False is 0, so the same numbers serve for success and for a
    /// yes/no answer. Errors run from -1000 down to -1099, and Busy is 10. Of the aliases,
    /// E_UNAUTHORIZED is -1005 and E_FAIL is -1000.
    /// </summary>
    [Serializable]
    public enum Result
    {
        Ok = 1,
        True = 1,
        False = 0,
        Busy = 10,
        BaseError = -1000,
        InvalidArgument = -1001,
        OutOfRange = -1002,
        IOSFailure = -1003,
        NotImplemented = -1004,
        PasswordRequired = -1005,
        UnsupportedFormat = -1006,
        StructuredException = -1007,
        ConvertException = -1008,
        CancelledException = -1009,
        Synchronization = -1010,
        Unknown = -1099,
        // Event recording: a new file was started for the event, or no recording was running.
        RecordingStarted = 2,
        RecordingNotStarted = 3,
        // Names the playback and recording code uses for the codes above.
        E_Ok = Ok,
        RESULT_OK = Ok,
        E_UNAUTHORIZED = PasswordRequired,
        E_FAIL = BaseError,
        RESULT_UNKNOWN_ERROR = Unknown
    }

    /// <summary>
    /// Members with no written value count up from PIX_FMT_NONE = -1, so PIX_FMT_YUV420P is 0,
    /// PIX_FMT_RGB24 is 2, PIX_FMT_GRAY8 is 8 and PIX_FMT_BGRA is 28.
    /// </summary>
    public enum PixelFormat
    {
        PIX_FMT_NONE = -1,
        PIX_FMT_YUV420P,
        PIX_FMT_YUYV422,
        PIX_FMT_RGB24,
        PIX_FMT_BGR24,
        PIX_FMT_YUV422P,
        PIX_FMT_YUV444P,
        PIX_FMT_YUV410P,
        PIX_FMT_YUV411P,
        PIX_FMT_GRAY8,
        PIX_FMT_MONOWHITE,
        PIX_FMT_MONOBLACK,
        PIX_FMT_PAL8,
        PIX_FMT_YUVJ420P,
        PIX_FMT_YUVJ422P,
        PIX_FMT_YUVJ444P,
        PIX_FMT_UYVY422,
        PIX_FMT_UYYVYY411,
        PIX_FMT_BGR8,
        PIX_FMT_BGR4,
        PIX_FMT_BGR4_BYTE,
        PIX_FMT_RGB8,
        PIX_FMT_RGB4,
        PIX_FMT_RGB4_BYTE,
        PIX_FMT_NV12,
        PIX_FMT_NV21,
        PIX_FMT_ARGB,
        PIX_FMT_RGBA,
        PIX_FMT_ABGR,
        PIX_FMT_BGRA,
        PIX_FMT_GRAY16BE,
        PIX_FMT_GRAY16LE,
        PIX_FMT_YUV440P,
        PIX_FMT_YUVJ440P,
        PIX_FMT_YUVA420P,
        PIX_FMT_RGB48BE,
        PIX_FMT_RGB48LE,
        PIX_FMT_RGB565BE,
        PIX_FMT_RGB565LE,
        PIX_FMT_RGB555BE,
        PIX_FMT_RGB555LE,
        PIX_FMT_BGR565BE,
        PIX_FMT_BGR565LE,
        PIX_FMT_BGR555BE,
        PIX_FMT_BGR555LE,
        /// <summary>
        /// PIX_FMT_BGR555LE is 43, so the written 47 leaves 44 to 46 without a name; counting
        /// resumes from here.
        /// </summary>
        PIX_FMT_YUV420P16LE = 47,
        PIX_FMT_YUV420P16BE,
        PIX_FMT_YUV422P16LE,
        PIX_FMT_YUV422P16BE,
        PIX_FMT_YUV444P16LE,
        PIX_FMT_YUV444P16BE,
        PIX_FMT_DXVA2_VLD,
        PIX_FMT_RGB444LE,
        PIX_FMT_RGB444BE,
        PIX_FMT_BGR444LE,
        PIX_FMT_BGR444BE,
        /// <summary>
        /// PIX_FMT_BGR444BE is 57, so all three of these names mean 58, and PIX_FMT_BGR48BE
        /// continues at 59.
        /// </summary>
        PIX_FMT_YA8 = PIX_FMT_BGR444BE + 1,
        PIX_FMT_Y400A = PIX_FMT_BGR444BE + 1, /**< alias for PIX_FMT_YA8 */
        PIX_FMT_GRAY8A = PIX_FMT_BGR444BE + 1, /**< alias for PIX_FMT_YA8 */
        PIX_FMT_BGR48BE,
        PIX_FMT_BGR48LE,
        PIX_FMT_YUV420P9BE,
        PIX_FMT_YUV420P9LE,
        PIX_FMT_YUV420P10BE,
        PIX_FMT_YUV420P10LE,
        PIX_FMT_YUV422P10BE,
        PIX_FMT_YUV422P10LE,
        PIX_FMT_YUV444P9BE,
        PIX_FMT_YUV444P9LE,
        PIX_FMT_YUV444P10BE,
        PIX_FMT_YUV444P10LE,
        PIX_FMT_YUV422P9BE,
        PIX_FMT_YUV422P9LE,
        PIX_FMT_GBRP,
        /// <summary>
        /// PIX_FMT_GBRP is 73, so this alias also means 73, and PIX_FMT_GBRP9BE continues at 74.
        /// </summary>
        PIX_FMT_GBR24P = PIX_FMT_GBRP, // alias for #PIX_FMT_GBRP
        PIX_FMT_GBRP9BE,
        PIX_FMT_GBRP9LE,
        PIX_FMT_GBRP10BE,
        PIX_FMT_GBRP10LE,
        PIX_FMT_GBRP16BE,
        PIX_FMT_GBRP16LE,
        PIX_FMT_YUVA422P,
        PIX_FMT_YUVA444P,
        PIX_FMT_YUVA420P9BE,
        PIX_FMT_YUVA420P9LE,
        PIX_FMT_YUVA422P9BE,
        PIX_FMT_YUVA422P9LE,
        PIX_FMT_YUVA444P9BE,
        PIX_FMT_YUVA444P9LE,
        PIX_FMT_YUVA420P10BE,
        PIX_FMT_YUVA420P10LE,
        PIX_FMT_YUVA422P10BE,
        PIX_FMT_YUVA422P10LE,
        PIX_FMT_YUVA444P10BE,
        PIX_FMT_YUVA444P10LE,
        PIX_FMT_YUVA420P16BE,
        PIX_FMT_YUVA420P16LE,
        PIX_FMT_YUVA422P16BE,
        PIX_FMT_YUVA422P16LE,
        PIX_FMT_YUVA444P16BE,
        PIX_FMT_YUVA444P16LE,
        PIX_FMT_VDPAU,
        PIX_FMT_XYZ12LE,
        PIX_FMT_XYZ12BE,
        PIX_FMT_NV16,
        PIX_FMT_NV20LE,
        PIX_FMT_NV20BE,
        PIX_FMT_RGBA64BE,
        PIX_FMT_RGBA64LE,
        PIX_FMT_BGRA64BE,
        PIX_FMT_BGRA64LE,
        PIX_FMT_YVYU422,
        PIX_FMT_YA16BE,
        PIX_FMT_YA16LE,
        PIX_FMT_GBRAP,
        PIX_FMT_GBRAP16BE,
        PIX_FMT_GBRAP16LE,
        PIX_FMT_QSV,
        PIX_FMT_MMAL,
        PIX_FMT_D3D11VA_VLD,
        PIX_FMT_CUDA,
        PIX_FMT_0RGB,
        PIX_FMT_RGB0,
        PIX_FMT_0BGR,
        PIX_FMT_BGR0,
        PIX_FMT_YUV420P12BE,
        PIX_FMT_YUV420P12LE,
        PIX_FMT_YUV420P14BE,
        PIX_FMT_YUV420P14LE,
        PIX_FMT_YUV422P12BE,
        PIX_FMT_YUV422P12LE,
        PIX_FMT_YUV422P14BE,
        PIX_FMT_YUV422P14LE,
        PIX_FMT_YUV444P12BE,
        PIX_FMT_YUV444P12LE,
        PIX_FMT_YUV444P14BE,
        PIX_FMT_YUV444P14LE,
        PIX_FMT_GBRP12BE,
        PIX_FMT_GBRP12LE,
        PIX_FMT_GBRP14BE,
        PIX_FMT_GBRP14LE,
        PIX_FMT_YUVJ411P,
        PIX_FMT_BAYER_BGGR8,
        PIX_FMT_BAYER_RGGB8,
        PIX_FMT_BAYER_GBRG8,
        PIX_FMT_BAYER_GRBG8,
        PIX_FMT_BAYER_BGGR16LE,
        PIX_FMT_BAYER_BGGR16BE,
        PIX_FMT_BAYER_RGGB16LE,
        PIX_FMT_BAYER_RGGB16BE,
        PIX_FMT_BAYER_GBRG16LE,
        PIX_FMT_BAYER_GBRG16BE,
        PIX_FMT_BAYER_GRBG16LE,
        PIX_FMT_BAYER_GRBG16BE,
        PIX_FMT_XVMC,
        PIX_FMT_YUV440P10LE,
        PIX_FMT_YUV440P10BE,
        PIX_FMT_YUV440P12LE,
        PIX_FMT_YUV440P12BE,
        PIX_FMT_AYUV64LE,
        PIX_FMT_AYUV64BE,
        PIX_FMT_VIDEOTOOLBOX,
        PIX_FMT_P010LE,
        PIX_FMT_P010BE,
        PIX_FMT_GBRAP12BE,
        PIX_FMT_GBRAP12LE,
        PIX_FMT_GBRAP10BE,
        PIX_FMT_GBRAP10LE,
        PIX_FMT_MEDIACODEC,
        PIX_FMT_GRAY12BE,
        PIX_FMT_GRAY12LE,
        PIX_FMT_GRAY10BE,
        PIX_FMT_GRAY10LE,
        PIX_FMT_P016LE,
        PIX_FMT_P016BE,
        PIX_FMT_D3D11,
        PIX_FMT_GRAY9BE,
        PIX_FMT_GRAY9LE,
        PIX_FMT_GBRPF32BE,
        PIX_FMT_GBRPF32LE,
        PIX_FMT_GBRAPF32BE,
        PIX_FMT_GBRAPF32LE,
        PIX_FMT_DRM_PRIME,
        PIX_FMT_OPENCL,
        /// <summary>
        /// PIX_FMT_NB is one past PIX_FMT_OPENCL. Every shorter name below has a written value, so
        /// none of them changes it.
        /// </summary>
        PIX_FMT_NB,
        Format_Gray8 = PIX_FMT_GRAY8,	//灰度图
        Format_R8G8B8 = PIX_FMT_RGB24,// RGB24格式是每一个像素占用24bit，按字节存储的话，排列顺序是：R1，G1，B1，R2，G2，B2；…
        Format_B8G8R8 = PIX_FMT_BGR24,// BGR顺序
        Format_Yuv420p = PIX_FMT_YUV420P,	//YUV420格式
        Format_YuvJ420p = PIX_FMT_YUVJ420P,//full range YUV420 similar420p
        /// <summary>
        /// Both BGRA and Rgb32 equal PIX_FMT_BGRA, which is 28.
        /// </summary>
        BGRA = PIX_FMT_BGRA,
        Rgb32 = PIX_FMT_BGRA, // RGB32 is BGRA in memory on little-endian machines
    }

    /// <summary>
    /// Describes one plane of an image by its address, row stride and byte size. It frees nothing,
    /// so the memory behind bytes must outlive any use of the Plane.
    /// </summary>
    public class Plane
    {
        public IntPtr bytes;
        public int stride;
        public int size;
    }
}
