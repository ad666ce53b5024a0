/*
 * Declares the native entry points for playback, encoding and frame handling. MainManager
 * functions are delegate fields tagged DynamicModuleApi on a DynamicModule built from a library
 * path, and their Cdecl signatures are declared as nested delegate types. Frame functions are
 * static P/Invoke imports from ffmpegWrapper.dll. MainManager_Create returns the manager handle
 * that every other MainManager function except SetLogger takes as its first argument, so Create
 * must be called before them. Owned frame handles from the Frame functions go to Frame_Destroy, as
 * Frame1 does.
 */
using System.Runtime.InteropServices;
using VeldaNia.Common;
using Player.Interfaces;
using UtilsDisposables;

namespace Ffmpeg
{
    public class PlayflowDll : DynamicModule
    {
        /// <summary>
        /// Helper whose only role in this class is to be disposed together with the module.
        /// </summary>
        private readonly MemCheck _memCheck = new MemCheck();

        public PlayflowDll(string path) : base(path)
        {
        }

        /// <summary>
        /// This method is not an override, so only a call made through a PlayflowDll reference runs
        /// it, disposing the helper before the base module.
        /// </summary>
        public void Dispose()
        {
            _memCheck.Dispose();
            base.Dispose();
        }

        private class MemCheck : DisposableBase
        {
            /// <summary>
            /// Passes a null string to the base constructor; the Dispose(bool) override releases
            /// nothing of its own.
            /// </summary>
            public MemCheck() : base((string) null)
            {
            }

            protected override void Dispose(bool disposing)
            {
            }
        }

        /// <summary>
        /// Each field below holds a delegate for the native function of the same name, and its
        /// delegate type fixes the marshalled signature.
        /// </summary>
        [DynamicModuleApi] public MainManager_SetLogger_fn MainManager_SetLogger;

        [DynamicModuleApi] public MainManager_Create_fn MainManager_Create;

        [DynamicModuleApi] public MainManager_Destroy_fn MainManager_Destroy;

        [DynamicModuleApi] public MainManager_SetCpuLoad_fn MainManager_SetCpuLoad;

        [DynamicModuleApi] public MainManager_SetReducedFrameSize_fn MainManager_SetReducedFrameSize;

        [DynamicModuleApi] public MainManager_SetEncodingParameters_fn MainManager_SetEncodingParameters;
        /// <summary>
        /// Typed with the Set delegate, whose signature (handle plus ref encoding_parameters) is
        /// the same as MainManager_GetEncodingParameters_fn.
        /// </summary>
        [DynamicModuleApi] public MainManager_SetEncodingParameters_fn MainManager_GetEncodingParameters;

        [DynamicModuleApi] public MainManager_SetRealTime_fn MainManager_SetRealTime;
        /// <summary>
        /// The getter takes only the handle and reports the flag through its Result return value.
        /// </summary>
        [DynamicModuleApi] public MainManager_GetRealTime_fn MainManager_GetRealTime;

        /// <summary>
        /// The hardware-decoding pair reuses the real-time delegate types, whose signatures match
        /// the HWDecoding delegates declared below.
        /// </summary>
        [DynamicModuleApi] public MainManager_SetRealTime_fn MainManager_SetHWDecoding;
        [DynamicModuleApi] public MainManager_GetRealTime_fn MainManager_GetHWDecoding;

        [DynamicModuleApi] public MainManager_SetVideoResolution_fn MainManager_SetVideoResolution;

        [DynamicModuleApi] public MainManager_SetVideoSourceLocation_fn MainManager_SetVideoSourceLocation;

        [DynamicModuleApi] public MainManager_SetWorkflow_fn MainManager_SetWorkflow;

        [DynamicModuleApi] public MainManager_AddVideoDestinationLocation_fn MainManager_AddVideoDestinationLocation;

        [DynamicModuleApi] public MainManager_AddVideoCallback_fn MainManager_AddVideoCallback;

        [DynamicModuleApi] public MainManager_RemoveVideoDestination_fn MainManager_RemoveVideoDestination;

        [DynamicModuleApi] public MainManager_StartEventRecording_fn MainManager_StartEventRecording;

        [DynamicModuleApi] public MainManager_Step_fn MainManager_Step;

        [DynamicModuleApi] public MainManager_Pause_fn MainManager_Pause;

        [DynamicModuleApi] public MainManager_Start_fn MainManager_Start;

        [DynamicModuleApi] public MainManager_GetCurrentTime_fn MainManager_GetCurrentTime;

        [DynamicModuleApi] public MainManager_GetDuration_fn MainManager_GetDuration;

        [DynamicModuleApi] public MainManager_GetOriginalFrameSize_fn MainManager_GetOriginalFrameSize;

        [DynamicModuleApi] public MainManager_Seek_fn MainManager_Seek;

        [DynamicModuleApi] public MainManager_IsFinished_fn MainManager_IsFinished;

        [DynamicModuleApi] public MainManager_GetFileCreationTime_fn MainManager_GetFileCreationTime;

        [DynamicModuleApi] public MainManager_IsRtsp_fn MainManager_IsRtsp;

        /// <summary>
        /// Passed by ref to MainManager_SetLogger; as a C# struct it is laid out sequentially, so
        /// its field order must match the native struct.
        /// </summary>
        public struct mainflow_logger
        {
            public Loggers.Logger.Level level;
            /// <summary>
            /// Marshalled to a native function pointer; the delegate must stay referenced on the
            /// managed side for as long as native code may call it, or the garbage collector can
            /// reclaim it.
            /// </summary>
            public mainflow_logger_callback_fn callback;
            public System.IntPtr user_data;
            public Bool enable_thread_id;
            public Bool enable_timestamp;
            public Bool enable_prefix;
        }

        /// <summary>
        /// CharSet.Ansi makes the runtime convert the native narrow-character message into a
        /// managed string on each call.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        public delegate void mainflow_logger_callback_fn(string message, System.IntPtr user_data);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate System.IntPtr MainManager_Create_fn();

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate Result MainManager_Destroy_fn(System.IntPtr mm);

        /// <summary>
        /// Returns a pointer rather than a Result, unlike the other setters here.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate System.IntPtr MainManager_SetLogger_fn(ref mainflow_logger plogger);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate Result MainManager_SetCpuLoad_fn(System.IntPtr mm, double load);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate Result MainManager_SetReducedFrameSize_fn(System.IntPtr mm, int width, int height);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate Result MainManager_SetEncodingParameters_fn(System.IntPtr mm,
            ref encoding_parameters parameters);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate Result MainManager_GetEncodingParameters_fn(System.IntPtr mm,
            ref encoding_parameters parameters);

        /// <summary>
        /// The bool parameter marshals by default as a four-byte Win32 BOOL.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate Result MainManager_SetRealTime_fn(System.IntPtr mm, bool value);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate Result MainManager_GetRealTime_fn(System.IntPtr mm);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate Result MainManager_SetHWDecoding_fn(System.IntPtr mm, bool value);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate Result MainManager_GetHWDecoding_fn(System.IntPtr mm);

        /// <summary>
        /// Takes a string parameter named location, marshalled with the default ANSI conversion for
        /// delegates.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate Result MainManager_SetVideoResolution_fn(System.IntPtr mm, string location);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate Result MainManager_SetVideoSourceLocation_fn(System.IntPtr mm, string location);

        /// <summary>
        /// The workflow callback follows the same lifetime rule as the logger callback; ud is an
        /// opaque pointer passed alongside it.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate Result MainManager_SetWorkflow_fn(System.IntPtr mm, Workflow_callback wfc,
            System.IntPtr ud);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate Result MainManager_AddVideoDestinationLocation_fn(System.IntPtr mm, string location);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate Result MainManager_AddVideoCallback_fn(System.IntPtr mm, Workflow_callback callback,
            System.IntPtr ud);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate Result MainManager_RemoveVideoDestination_fn(System.IntPtr mm);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate Result MainManager_StartEventRecording_fn(System.IntPtr mm, string location);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate Result MainManager_Step_fn(System.IntPtr mm);

        /// <summary>
        /// The Frame functions bind directly to ffmpegWrapper.dll when first called, independent of
        /// the module path, and take frame handles rather than a manager handle.
        /// </summary>
        [DllImport("ffmpegWrapper.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        public static extern System.IntPtr Frame_Create();

        [DllImport("ffmpegWrapper.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        public static extern System.IntPtr Frame_Create2(int format, int width, int height, double timestamp);

        /// <summary>
        /// Frame1.Dispose calls this only for frames it owns, then clears its pointer.
        /// </summary>
        [DllImport("ffmpegWrapper.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        public static extern Result Frame_Destroy(System.IntPtr f);

        [DllImport("ffmpegWrapper.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        public static extern System.IntPtr Frame_GetConverted(System.IntPtr f, int format);

        [DllImport("ffmpegWrapper.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        public static extern System.IntPtr Frame_GetConvertedCopy(System.IntPtr f, int format);

        /// <summary>
        /// Frame1.Convert passes the frame's own width and height here, producing a new native
        /// frame in the requested format that the new wrapper owns by default.
        /// </summary>
        [DllImport("ffmpegWrapper.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        public static extern System.IntPtr Frame_GetConvertedResizeCopy(System.IntPtr f, int format, int width,
            int height);

        /// <summary>
        /// Read once per Frame1 construction; format arrives as an int and is cast to PixelFormat,
        /// and count decides how many planes are read.
        /// </summary>
        [DllImport("ffmpegWrapper.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        public static extern Result Frame_GetHeader(System.IntPtr f, out int format, out int count, out int width,
            out int height, out double timestamp);

        /// <summary>
        /// Called once for each plane index from 0 to count-1, each call filling that plane's
        /// pointer, stride and byte size.
        /// </summary>
        [DllImport("ffmpegWrapper.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        public static extern Result Frame_GetPlane(System.IntPtr f, int index, out System.IntPtr bytes,
            out int stride, out int size);

        /// <summary>
        /// Six sequential ints, 24 bytes in all, passed by ref to the encoding-parameter functions;
        /// the field order must match the native layout.
        /// </summary>
        public struct encoding_parameters
        {
            public int fps;
            public int bitrate;
            public int skipMode;
            public int recordingMode;
            public int framesBufferBefore;
            public int framesBufferAfter;
        }

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate Result MainManager_Pause_fn(System.IntPtr mm);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate Result MainManager_Start_fn(System.IntPtr mm);

        /// <summary>
        /// Current time and duration come back through out doubles, with the Result serving as
        /// status.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate Result MainManager_GetCurrentTime_fn(System.IntPtr mm, out double timestamp);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate Result MainManager_GetDuration_fn(System.IntPtr mm, out double timestamp);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate Result MainManager_GetOriginalFrameSize_fn(System.IntPtr mm, out int width, out int height);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate Result MainManager_Seek_fn(System.IntPtr mm, double timestamp);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate Result MainManager_IsFinished_fn(System.IntPtr mm);

        /// <summary>
        /// Returns a pointer rather than a Result and takes only the manager handle.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate System.IntPtr MainManager_GetFileCreationTime_fn(System.IntPtr mm);

        /// <summary>
        /// Like IsFinished and GetRealTime, it answers through its Result return value alone.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate Result MainManager_IsRtsp_fn(System.IntPtr mm);
    }
}
