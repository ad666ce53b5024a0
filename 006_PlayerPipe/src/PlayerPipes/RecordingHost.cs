/*
 * Exposes recording status from whichever source was added last: Switch drops the previous stream
 * on each new one, and the one-item replay hands the current source to late subscribers.
 */
using Ixnotro.Common.Types;
using System;
using System.Reactive.Subjects;
using System.Reactive.Linq;

namespace Player.Pipe.PlayerPipes
{
    public class RecordingHost : IRecordingHost
    {
        public IObservable<RecordingStatusModel> ObserveRecordingState =>
            _subjRecordingState.Switch();

        ISubject<IObservable<RecordingStatusModel>> _subjRecordingState = new ReplaySubject<IObservable<RecordingStatusModel>>(1);

        internal void AddStateSource(IObservable<RecordingStatusModel> observeRecordingState)
        {
            _subjRecordingState.OnNext(observeRecordingState);
        }
    }
}
