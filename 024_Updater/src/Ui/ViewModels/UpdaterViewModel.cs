/*
 * Holds the progress state shown by the control: the download percent as the bindable Value and a
 * command for closing. Start moves progress items onto the caller's synchronization context before
 * writing Value, then merges progress and close requests into one result stream.
 */
using System;
using System.Reactive;
using System.Reactive.Linq;
using System.Threading;
using System.Windows;
using Loggers;
using UtilsCommon;
using UtilsDisposables;
using UtilsWpf;
using ViewModelResult = Updater.Results.UpdaterViewModel.Result;


namespace Updater.Ui.ViewModels
{
    class UpdaterViewModel : DependencyObject
    {
        public static readonly DependencyProperty ValueProperty = PropDpEx.Register("Value");
        public int Value { get => (int) GetValue(ValueProperty); set => SetValue(ValueProperty, value); }


        void Match(Unit cancel)
        {
        }

        public IObservableCommand<object> CloseCommand { get; }

        public UpdaterViewModel()
        {
            CloseCommand = new SubjectCommand<object>();
        }

        public IObservable<ViewModelResult> Start(IObservable<UpdaterRet> observeProgrss)
        {
            // The context is captured when Start is called, so Start must run on the UI thread;
            // otherwise Value would be set from the download thread, which a DependencyObject does
            // not allow.
            var updateRez = observeProgrss.ObserveOnSafe(SynchronizationContext.Current).DoSafe(i =>
            {
                Value = i.Percent;
            }, e=>e.Log());

            // Each progress item maps to a skip result, and each CloseCommand execution maps to a
            // cancel.
            return ViewModelResult.Merge(updateRez.Select(_ => ViewModelResult.SkipReturn()),
                    CloseCommand.Select(_ => ViewModelResult.ReturnWithCancel(Unit.Default)));

        }
    }
}
