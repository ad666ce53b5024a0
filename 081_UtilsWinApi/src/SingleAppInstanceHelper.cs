using System;
using System.Diagnostics;
using System.Linq;
using System.Runtime.InteropServices;

namespace UtilsWinApi
{
    /// <summary>
    /// Finds another running copy of this program (same process name and same executable) and
    /// brings its window to the front.
    /// </summary>
    public static class SingleAppInstanceHelper
    {
        private const int SW_RESTORE = 9;

        [DllImport("user32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        private static extern bool SetForegroundWindow(IntPtr hWnd);

        [DllImport("user32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        private static extern bool ShowWindow(IntPtr hWnd, int nCmdShow);

        [DllImport("user32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        private static extern bool IsIconic(IntPtr hWnd);

        /// <summary>
        /// Returns the other instance, or null when this is the only one.
        /// </summary>
        public static Process TryFindOtherInstance()
        {
            var current = Process.GetCurrentProcess();
            var path = current.MainModule?.FileName;
            return Process.GetProcessesByName(current.ProcessName)
                .Where(p => p.Id != current.Id)
                .FirstOrDefault(p =>
                {
                    try
                    {
                        return string.Equals(p.MainModule?.FileName, path, StringComparison.OrdinalIgnoreCase);
                    }
                    catch (Exception)
                    {
                        // The module of a process of another user cannot be read.
                        return false;
                    }
                });
        }

        /// <summary>
        /// Restores and activates hWnd, or the process's main window when hWnd is zero.
        /// </summary>
        public static bool TryBringToFront(Process process, IntPtr hWnd)
        {
            if (hWnd == IntPtr.Zero)
                hWnd = process.MainWindowHandle;
            if (hWnd == IntPtr.Zero)
                return false;
            if (IsIconic(hWnd))
                ShowWindow(hWnd, SW_RESTORE);
            return SetForegroundWindow(hWnd);
        }
    }
}
