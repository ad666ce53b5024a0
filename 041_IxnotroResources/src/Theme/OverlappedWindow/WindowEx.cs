/*
 * Shows a window's system menu at the current mouse position and carries out the chosen entry by
 * sending its command back to the window.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interop;
using UtilsWinApi;

namespace Ixnotro.Resources.Theme.OverlappedWindow;

public static class WindowEx
{
	public static void OpenSysMenu(this Window self)
	{
		var handle = new WindowInteropHelper(self).Handle;
		// The mouse position is relative to the window, so it is converted to screen coordinates
		// for the popup.
		var p = self.PointToScreen(Mouse.GetPosition(self));
		var hMenu = WinApiHelper.GetSystemMenu(handle, false);
		try
		{
			var cmd = WinApiHelper.TrackPopupMenu(hMenu, 0x0100, (int)p.X,
				(int)p.Y, 0, handle, IntPtr.Zero);
			// Only a positive return value is sent on as a command; zero or less sends nothing.
			if (cmd > 0)
			{
				WinApiHelper.SendMessage(handle, 0x0112, (IntPtr)cmd, IntPtr.Zero);
			}
		}
		finally
		{
			WinApiHelper.DeleteObject(hMenu);
		}
	}
}
