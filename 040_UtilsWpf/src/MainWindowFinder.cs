/*
 * Finds a top-level window belonging to a given process by walking all top-level windows with
 * Win32 EnumWindows. FindMainWindow resets the result and stores the target id in instance fields.
 * The callback then compares each window's owning process and stops at the first window that has
 * no owner, is visible and has non-empty title text. Because the search state lives in fields, one
 * instance must not run two searches at the same time. If nothing matches, the result is zero.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace UtilsWpf {
    public class MainWindowFinder {
        public const int GW_OWNER = 4;
        private IntPtr _bestHandle;
        private int _processId;

        [DllImport("User32.dll", EntryPoint = "EnumWindows", SetLastError = true, CharSet = CharSet.Auto)]
        public static extern bool EnumWindows(EnumThreadWindowsCallback callback, IntPtr extraData);

        [DllImport("User32.dll", EntryPoint = "GetWindow", CharSet = CharSet.Auto, ExactSpelling = true)]
        public static extern IntPtr GetWindow(HandleRef hWnd, int uCmd);

        [DllImport("User32.dll", EntryPoint = "IsWindowVisible", CharSet = CharSet.Auto)]
        public static extern bool IsWindowVisible(HandleRef hWnd);

        [DllImport("User32.dll", EntryPoint = "GetWindowThreadProcessId", CharSet = CharSet.Auto, SetLastError = true)]
        public static extern int GetWindowThreadProcessId(HandleRef handle, out int processId);

        [DllImport("User32.dll", EntryPoint = "GetWindowTextLength", CharSet = CharSet.Auto)]
        public static extern int GetWindowTextLength(HandleRef hWnd);

        [DllImport("User32.dll", EntryPoint = "GetWindowText", BestFitMapping = true, CharSet = CharSet.Auto)]
        public static extern int GetWindowText(HandleRef hWnd, StringBuilder lpString, int nMaxCount);

        public IntPtr FindMainWindow(int processId) {
            _bestHandle = (IntPtr) 0;
            _processId = processId;

            // The delegate is held in a local and kept alive past EnumWindows, so the garbage
            // collector cannot reclaim it while native code is still calling it.
            var d = new EnumThreadWindowsCallback(EnumWindowsCallback);
            EnumWindows(d, IntPtr.Zero);
            GC.KeepAlive(d);
            return _bestHandle;
        }

        private bool IsMainWindow(IntPtr handle) {
            // A window with an owner (GW_OWNER) or one that is hidden is rejected before its title
            // is read.
            if( GetWindow(new HandleRef(this, handle), GW_OWNER) != (IntPtr) 0 ||
                !IsWindowVisible(new HandleRef(this, handle)) )
                return false;

            // The buffer capacity is twice the reported title length, and a window whose
            // GetWindowText copies no characters is rejected.
            var builder1 = new StringBuilder(GetWindowTextLength(new HandleRef(this, handle)) * 2);
            if( GetWindowText(new HandleRef(this, handle), builder1, builder1.Capacity) == 0 )
                return false;

            if( builder1.ToString() == string.Empty )
                return false;

            return true;
        }

        /// <summary>
        /// Returning false stops EnumWindows, so the first window that matches wins; returning true
        /// moves on to the next window.
        /// </summary>
        private bool EnumWindowsCallback(IntPtr handle, IntPtr extraParameter) {
            var processId = 0;
            GetWindowThreadProcessId(new HandleRef(this, handle), out processId);

            if( processId == _processId && IsMainWindow(handle) ) {
                _bestHandle = handle;
                return false;
            }

            return true;
        }

        public delegate bool EnumThreadWindowsCallback(IntPtr hWnd, IntPtr lParam);
    }
}
