/*
 * Holds the recording notification state in a WPF dependency property and updates it from a stream
 * of recording status models.
 */
using Ixnotro.Common.Ui.Types;
using Loggers;
using System;
using System.Windows;
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using UtilsCommon;
using UtilsDisposables;
using UtilsWpf;
using Ixnotro.Common.Types;
using System.Threading;

namespace Player.Pipe.ViewModels
{
    internal class RecordingNotifyViewModel : DependencyObject
    {
        public static readonly DependencyProperty RecordingStateProperty =
            PropDpEx.Register("RecordingState");

        public RecordingNotifyStates RecordingState
        {
            get { return (RecordingNotifyStates)GetValue(RecordingStateProperty); }
            set { SetValue(RecordingStateProperty, value); }
        }

        private readonly IObservable<RecordingStatusModel> _observable;

        public RecordingNotifyViewModel(IObservable<RecordingStatusModel> obsRecState)
        {
            _observable = obsRecState;
        }

        public IObservable<Unit> Start()
        {
            // Shows Error until the first state arrives from the stream.
            RecordingState = RecordingNotifyStates.Error;

            // Values are moved to the context that is current when Start is called. Start should
            // therefore run on the UI thread, because SetValue on a DependencyObject needs the
            // thread that owns it.
            IObservable<RecordingNotifyStates> rec_notifier_state = RecordingNotifierObserver.ObserveRecordingNotify(_observable)
                .ObserveOnSafe(SynchronizationContext.Current)
                .DoSafe(it => RecordingState = it, e => e.LogE());

            // Each state becomes Unit, so callers only learn that an update happened. Update
            // errors are passed to LogE.
            return Observable.Merge(
               rec_notifier_state.Select(_ => Unit.Default));
        }

    }
}
