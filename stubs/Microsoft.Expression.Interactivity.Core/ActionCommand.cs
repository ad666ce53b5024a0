// Stand-in for Microsoft.Expression.Interactivity.Core.ActionCommand of the Blend SDK
// (Microsoft.Expression.Interactions), which no registry here serves: a command that always
// can run and calls its action.
using System;
using System.Windows.Input;

namespace Microsoft.Expression.Interactivity.Core
{
    public sealed class ActionCommand : ICommand
    {
        private readonly Action _action;

        public ActionCommand(Action action)
        {
            _action = action;
        }

        public event EventHandler CanExecuteChanged;

        public bool CanExecute(object parameter) => true;

        public void Execute(object parameter) => _action?.Invoke();
    }
}
