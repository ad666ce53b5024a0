/*
 * Runs a derived action while the element is loaded and reruns it when watched dependency
 * properties on the behavior change. DependencyPropertyObserver merges change notifications for
 * the given properties with CombineLatest, so the first run waits until every property has been
 * non-null or has changed once; with no properties it fires once at once. Each run's result
 * replaces the previous one and disposes it. ReloadBehavior creates the observer on load and
 * releases both the observer and the run on unload or application exit.
 */
using System;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using System.Windows;
using Loggers;
using Microsoft.Xaml.Behaviors;
using UtilsDisposables;

namespace UtilsWpf
{
    /// <summary>
    /// Слежение за нужным проперти и существованием визуального элемента
    /// </summary>
    public abstract class ReloadBehavior<T> : Behavior<T>
        where T: FrameworkElement
    {
        /// <summary>
        /// Non-null while a run is active, which keeps a start from OnAttached followed by Loaded
        /// from running twice.
        /// </summary>
        private IDisposable _disposable;
        private DependencyPropertyObserver _propertyObserver;
        private readonly DependencyProperty[] _props;

        protected abstract IDisposable RunAction();

        protected ReloadBehavior(params DependencyProperty[] props)
        {
            _props = props;
        }

        protected override void OnAttached()
        {
            base.OnAttached();

            AssociatedObject.Loaded += AssociatedObjectOnLoaded;
            AssociatedObject.Unloaded += AssociatedObjectOnUnloaded;

            // Starts immediately, because an element that is already loaded when the behavior
            // attaches raises no Loaded event.
            AssociatedObjectOnLoaded(null, null);
        }

        private void AssociatedObjectOnLoaded(object sender, RoutedEventArgs routedEventArgs)
        {
            if (_disposable != null) return;

            if (_propertyObserver == null)
                _propertyObserver = new DependencyPropertyObserver(this, _props);

            Application.Current.Exit += Current_Exit;
            try
            {
                _disposable = _propertyObserver.Run(RunAction);
            }
            catch (Exception err)
            {
                OnError(err);
            }
        }

        private void Current_Exit(object sender, ExitEventArgs e)
        {
            Release();
        }

        private void AssociatedObjectOnUnloaded(object sender, RoutedEventArgs routedEventArgs)
        {
            // Exit is unhooked before releasing, so a later application exit does not release
            // again.
            Application.Current.Exit -= Current_Exit;
            Release();
        }

        private void Release()
        {
            _propertyObserver?.Dispose(e => e.Log());
            _propertyObserver = null;

            _disposable?.Dispose(e => e.Log());
            _disposable = null;
        }
        protected virtual void OnError(Exception err)
        {
            err.Log();
        }

        protected override void OnDetaching()
        {
            _propertyObserver?.Dispose(e => e.Log());

            _disposable?.Dispose(e => e.Log());

            AssociatedObject.Unloaded -= AssociatedObjectOnUnloaded;
            AssociatedObject.Loaded -= AssociatedObjectOnLoaded;
            base.OnDetaching();
        }
    }

    /// <summary>
    /// Отслеживание всех зависимых проперти
    /// </summary>
    public class DependencyPropertyObserver : DisposableBase
    {
        private IObservable<Unit> Initialized { get; }

        private readonly CompositeTrack _disposables = new CompositeTrack();

        public DependencyPropertyObserver(DependencyObject owner, params DependencyProperty[] props)
        {
            if (props == null || props.Length == 0)
            {
                Initialized = Observable.Return(Unit.Default);
                return;
            }

            // Properties are looked up on the owner's runtime type; for ReloadBehavior the owner
            // is the behavior itself, not its element.
            Initialized = props.Select(dp =>
                    {
                        var pdescr = System.ComponentModel.DependencyPropertyDescriptor.FromProperty(dp, owner.GetType());
                        return Observable
                            .Create<Unit>(obs =>
                            {
                                // Emits on subscription only when the value is already non-null,
                                // so a null property holds back CombineLatest until it changes.
                                if (pdescr.GetValue(owner) != null)
                                    obs.OnNext(Unit.Default);
                                EventHandler h = (o, e) =>
                                {
                                    // Only changes raised for the owner are forwarded.
                                    if (owner == o)
                                        obs.OnNext(Unit.Default);
                                };
                                pdescr.AddValueChanged(owner, h);
                                return () => pdescr.RemoveValueChanged(owner, h);
                            });
                    }).CombineLatest(it => Unit.Default);
        }

        public IDisposable Run(Func<IDisposable> runFunc)
        {
            // runResult is both returned and registered in the observer, so disposing either the
            // returned handle or the observer ends the subscription.
            var runResult = _disposables.AddNew(new CompositeTrack());
                var runDisp = _disposables.AddNew(new SerialTrack());
            Initialized
                .Subscribe(_ =>
                {
                    // Assigning to the SerialTrack disposes the previous action result, and adding
                    // the result to runResult means disposing the returned handle releases it too.
                    runResult.Add(runDisp.Disposable = runFunc());
                }, e => e.Log(), runResult);
            return runResult;
        }
        protected override void Dispose(bool disposing)
        {
            // Only explicit disposal releases the tracks; the finalizer path does nothing.
            if (!disposing) return;

            _disposables.Dispose(e => e.Log());
        }
    }
}
