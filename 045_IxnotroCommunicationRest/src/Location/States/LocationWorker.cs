/*
 * Defines the base for every location state worker. Run does one step and emits the state to
 * switch to next. A separate result channel lets a worker publish outcomes, such as a logout, that
 * are not state transitions. The channel pairs a one-item replay with a delivered flag, so each
 * result reaches late subscribers at most once.
 */
using System;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using Ixnotro.Communication.Core.Models;
using Ixnotro.Communication.Core.Services;
using Ixnotro.Communication.Rest.Results;

namespace Ixnotro.Communication.Rest.Location.States
{
    internal abstract class LocationWorker
    {
        /// <summary>
        /// Each value is a key in LocationWorkerStates' worker map, which ties it to the worker
        /// that runs while in that state.
        /// </summary>
        public enum LocationState
        {
            StartState,
            InitializedState,
            SyncTime,
            InvalidState,
            WorkingState,
        }

        public abstract IObservable<LocationState> Run(
            System.Reactive.Concurrency.IScheduler insideCtx,
            LocationData locationData,
            HttpModel model,
            IServiceNotificationService notificationService);

        /// <summary>
        /// Replay of one lets a subscriber that arrives late still see the latest result, as long
        /// as no subscriber has received it yet.
        /// </summary>
        private readonly ISubject<Results.LocationWorkerResult.Result> _subjResult = new ReplaySubject<Results.LocationWorkerResult.Result>(1);
        
        private readonly object _resultGate = new object();
        /// <summary>
        /// True once any subscriber has received the latest result. A SetResult call resets it, so
        /// the next value can be replayed again.
        /// </summary>
        private bool _lastResultDelivered;

        public IObservable<Results.LocationWorkerResult.Result> ObserveResult => Observable.Create<Results.LocationWorkerResult.Result>(observer =>
        {
            lock (_resultGate)
            {
                // Example: SetResult(A) is called with no subscriber, so the flag is false. The
                // first subscriber gets A replayed and sets the flag. A later subscriber skips one
                // item and sees only the results that follow.
                var skip = _lastResultDelivered ? 1 : 0;
                return _subjResult.Skip(skip).Do(_ => _lastResultDelivered = true).Subscribe(observer);
            }
        });

        protected void SetResult(Results.LocationWorkerResult.Result res)
        {
            lock (_resultGate)
            {
                // The flag is reset and OnNext is called under the same lock as subscription, so a
                // subscriber cannot read a stale flag against a new value.
                _lastResultDelivered = false;
                _subjResult.OnNext(res);
            }
        }
    }
}
