/*
 * Opens the window's system menu at the mouse pointer through the WindowEx.OpenSysMenu extension
 * when the parameter is a Window.
 */
using System;
using System.Windows;
using System.Windows.Input;

namespace Ixnotro.Resources.Theme.OverlappedWindow.Commands;

public class WindowShowSysMenuCommand : ICommand
{
	public bool CanExecute(object? parameter) => true;

	public event EventHandler? CanExecuteChanged;

	public void Execute(object? parameter)
	{
		if (parameter is Window window)
		{
			window.OpenSysMenu();
		}
	}

	public virtual void OnCanExecuteChanged()
	{
		this.CanExecuteChanged?.Invoke(this, EventArgs.Empty);
	}
}
