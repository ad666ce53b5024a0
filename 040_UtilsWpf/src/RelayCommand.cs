using System;
using System.Windows.Input;

namespace UtilsWpf {
    /// <summary>
    /// An ICommand over untyped delegates; without a predicate it can always execute, and WPF
    /// asks it again whenever the command manager requeries.
    /// </summary>
    public class RelayCommand : ICommand {
        private readonly Action<object?> _execute;
        private readonly Func<object?, bool>? _canExecute;

        public RelayCommand(Action<object?> execute, Func<object?, bool>? canExecute = null) {
            _execute = execute;
            _canExecute = canExecute;
        }

        public bool CanExecute(object? parameter) => _canExecute?.Invoke(parameter) ?? true;

        public void Execute(object? parameter) => _execute(parameter);

        public event EventHandler? CanExecuteChanged {
            add => CommandManager.RequerySuggested += value;
            remove => CommandManager.RequerySuggested -= value;
        }
    }
}
