/*
 * Toggles the Window passed as the command parameter between maximized and normal; any other
 * parameter is ignored, and CanExecute always returns true.
 */
using System;
using System.Windows;
using System.Windows.Input;

namespace Ixnotro.Resources.Theme.OverlappedWindow.Commands;

public class WindowMaximizeCommand : ICommand
{
	public bool CanExecute(object? parameter) => true;

	public event EventHandler? CanExecuteChanged;

	public void Execute(object? parameter)
	{
		if (parameter is Window window)
		{
			// A minimized window counts as not maximized, so it becomes maximized.
			window.WindowState = window.WindowState == WindowState.Maximized ? WindowState.Normal : WindowState.Maximized;
		}
	}

	public virtual void OnCanExecuteChanged()
	{
		this.CanExecuteChanged?.Invoke(this, EventArgs.Empty);
	}
}
