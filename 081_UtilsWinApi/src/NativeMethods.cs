using System;
using System.Runtime.InteropServices;

namespace UtilsWinApi
{
    public static class NativeMethods
    {
        public delegate bool FilterDelegate(Exception ex);

        [DllImport("kernel32.dll")]
        public static extern ErrorModes SetErrorMode(ErrorModes mode);

        /// <summary>
        /// CRT exports use cdecl, not the stdcall default.
        /// </summary>
        [DllImport("ucrtbase.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern AbortFlags _set_abort_behavior(AbortFlags flags, AbortFlags mask);

        [DllImport("kernel32.dll")]
        private static extern FilterDelegate SetUnhandledExceptionFilter(FilterDelegate lpTopLevelExceptionFilter);

        /// <summary>
        /// Keeps the delegate handed to native code from being collected.
        /// </summary>
        private static FilterDelegate _filter;

        /// <summary>
        /// Without the CRT step: the process fault and error boxes only.
        /// </summary>
        public static void DisableCrashDialogsOld()
        {
            // Returning true tells the system the exception is handled, so the process ends
            // without showing the fault dialog.
            _filter = ex => true;
            SetUnhandledExceptionFilter(_filter);
            SetErrorMode(ErrorModes.SEM_FAILCRITICALERRORS |
                         ErrorModes.SEM_NOALIGNMENTFAULTEXCEPT |
                         ErrorModes.SEM_NOGPFAULTERRORBOX |
                         ErrorModes.SEM_NOOPENFILEERRORBOX);
        }

        public static void DisableCrashDialogs()
        {
            DisableCrashDialogsOld();
            // Zero flags under this mask clear only the abort-message bit.
            _set_abort_behavior(0, AbortFlags._WRITE_ABORT_MSG);
        }
    }

    [Flags]
    public enum AbortFlags : uint
    {
        _WRITE_ABORT_MSG = 0x00000001,
        _CALL_REPORTFAULT = 0x00000002,
    }

    [Flags]
    public enum ErrorModes : uint
    {
        SYSTEM_DEFAULT = 0x0,
        SEM_FAILCRITICALERRORS = 0x0001,
        SEM_NOALIGNMENTFAULTEXCEPT = 0x0004,
        SEM_NOGPFAULTERRORBOX = 0x0002,
        SEM_NOOPENFILEERRORBOX = 0x8000
    }
}
