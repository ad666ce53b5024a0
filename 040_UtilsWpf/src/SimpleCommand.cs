/*
 * An ICommand with a typed parameter: CanExecute and Execute unwrap the object parameter,
 * optionally consult a predicate, and run the action. Validate raises CanExecuteChanged so that
 * bound controls query CanExecute again.
 */
using System;
using System.Windows.Input;

namespace UtilsWpf {
    public class SimpleCommand<T> : ICommand {
        private readonly Action<T>? _execute;
        private readonly Func<T, bool>? _canExecute;

        public SimpleCommand(Action<T>? execute, Func<T, bool>? canExecute = null) {
            _execute = execute;
            _canExecute = canExecute;
        }

        public void Validate() {
            CanExecuteChanged?.Invoke(this, new EventArgs());
        }

        public bool CanExecute(object? parameter) {
            // A null parameter is always executable without asking the predicate, and a non-null
            // parameter of another type is never executable.
            if( parameter == null ) return true;
            if( parameter is not T p ) return false;

            return _canExecute?.Invoke(p) ?? true;
        }

        public void Execute(object? parameter) {
            // A null parameter, or one of the wrong type, becomes default(T) instead of failing.
            var p = parameter is T t ? t : default!;
            _execute?.Invoke(p);
        }

        public event EventHandler? CanExecuteChanged;
    }
}
