/*
 * Closes the Window passed as the command parameter; other parameters do nothing, and CanExecute
 * always returns true.
 */
using System;
using System.Windows;
using System.Windows.Input;

namespace Ixnotro.Resources.Theme.OverlappedWindow.Commands;

public class WindowCloseCommand : ICommand
{
	public bool CanExecute(object? parameter) => true;

	public event EventHandler? CanExecuteChanged;

	public void Execute(object? parameter)
	{
		if (parameter is Window window)
		{
			window.Close();
		}
	}

	/// <summary>
	/// Callers raise the event through this method, and derived classes can override it.
	/// </summary>
	public virtual void OnCanExecuteChanged()
	{
		this.CanExecuteChanged?.Invoke(this, EventArgs.Empty);
	}
}
