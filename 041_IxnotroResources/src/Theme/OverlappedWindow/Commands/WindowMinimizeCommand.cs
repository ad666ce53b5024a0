/*
 * Minimizes the Window given as the command parameter and ignores any other parameter. CanExecute
 * always returns true, and OnCanExecuteChanged lets callers raise CanExecuteChanged.
 */
using System;
using System.Windows;
using System.Windows.Input;

namespace Ixnotro.Resources.Theme.OverlappedWindow.Commands
{
    public class WindowMinimizeCommand : ICommand
    {        
        public bool CanExecute(object? parameter) => true;

        public event EventHandler? CanExecuteChanged;
        
        public void Execute(object? parameter)
        {
            if (parameter is Window window)
            {
                window.WindowState = WindowState.Minimized;
            }
        }

        public virtual void OnCanExecuteChanged()
        {
            this.CanExecuteChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
