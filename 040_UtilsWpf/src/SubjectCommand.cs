/*
 * An ICommand that is also an Rx subject: each Execute pushes its parameter to subscribers, so
 * command invocations can be composed as a stream. The constructor that takes a default uses a
 * BehaviorSubject, so each new subscriber first receives the latest value. The plain constructor
 * uses a Subject, which replays nothing. Executability is a single flag set through SetCanExecute
 * and does not depend on the parameter.
 */
using System;
using System.Collections.Generic;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Windows.Input;

namespace UtilsWpf {
    /// <summary>
    /// The out T makes the interface covariant, so a command of a derived type can be used as a
    /// command of its base type.
    /// </summary>
    public interface IObservableCommand<out T> : ICommand, IObservable<T> {
        void SetCanExecute(bool canExecute);
    }

    public class SubjectCommand<T> : ISubject<T>, IObservableCommand<T> {
        private bool _canExecute;
        private readonly ISubject<T> _subj;

        public SubjectCommand() {
            _canExecute = true;
            _subj = new Subject<T>();
        }

        public SubjectCommand(T def) {
            _canExecute = true;
            _subj = new BehaviorSubject<T>(def);
        }

        public IObservable<T> AsObservable() {
            return _subj;
        }

        /// <summary>
        /// Uses Rx's Observable.GetEnumerator, which yields values pushed after the call; MoveNext
        /// blocks until the next value arrives or the subject completes.
        /// </summary>
        public IEnumerator<T> GetEnumerator() {
            return _subj.GetEnumerator();
        }

        public void Execute(object? parameter) {
            // A null parameter sends default(T). Any other value is cast directly, so a value of
            // another type throws InvalidCastException.
            if( parameter == null ) {
                _subj.OnNext(default!);
                return;
            }

            _subj.OnNext((T) parameter);
        }

        public bool CanExecute(object? parameter) => _canExecute;
        public event EventHandler? CanExecuteChanged;

        public void SetCanExecute(bool canExecute) {
            // Setting the same value again raises no event.
            if( _canExecute == canExecute ) return;

            _canExecute = canExecute;
            CanExecuteChanged?.Invoke(this, EventArgs.Empty);
        }

        public void OnNext(T value) {
            _subj.OnNext(value);
        }

        public void OnError(Exception error) {
            _subj.OnError(error);
        }

        public void OnCompleted() {
            _subj.OnCompleted();
        }

        public IDisposable Subscribe(IObserver<T> observer) {
            return _subj.Subscribe(observer);
        }
    }
}
