// Stand-in for Microsoft.Xaml.Behaviors.Core.ActionCommand of the Microsoft.Xaml.Behaviors.Wpf
// package: a command that always can run and hands its parameter to the action.
using System;
using System.Windows.Input;

namespace Microsoft.Xaml.Behaviors.Core
{
    public sealed class ActionCommand : ICommand
    {
        private readonly Action<object> _action;

        public ActionCommand(Action<object> action)
        {
            _action = action;
        }

        public event EventHandler CanExecuteChanged;

        public bool CanExecute(object parameter) => true;

        public void Execute(object parameter) => _action?.Invoke(parameter);
    }
}
