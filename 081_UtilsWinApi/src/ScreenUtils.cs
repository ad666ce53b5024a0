using System;
using System.Drawing;
using System.Runtime.InteropServices;

namespace UtilsWinApi
{
    public static class ScreenUtils
    {
        [StructLayout(LayoutKind.Sequential)]
        private struct POINT
        {
            public int X;
            public int Y;
        }

        [DllImport("user32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        private static extern bool ClientToScreen(IntPtr hWnd, ref POINT lpPoint);

        /// <summary>
        /// Converts a point in the client area of hWnd to screen coordinates.
        /// </summary>
        public static Point PointToScreen(IntPtr hWnd, int x, int y)
        {
            var p = new POINT {X = x, Y = y};
            ClientToScreen(hWnd, ref p);
            return new Point(p.X, p.Y);
        }
    }
}
