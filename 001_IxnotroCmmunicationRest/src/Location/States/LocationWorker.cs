/*
 * Base for location state workers. Each Run returns an observable of the next state, and any
 * worker can publish a side result through SetResult to subscribers of ObserveResult. Results pass
 * through a one-item replay subject gated by a delivered flag.
 */
using System;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using Ixnotro.Cmmunication.Rest.Results.LocationWorkerResult;
using Ixnotro.Common.Models;
using Ixnotro.Common.Types;
using Ixnotro.Communication.Common.Types;
using Ixnotro.Communication.Common.Utils;
using Ixnotro.Communication.Messages;
using Ixnotro.Communication.Models;
using Ixnotro.Communication.Services;
using Loggers;

namespace Ixnotro.Cmmunication.Rest.Location.States
{
    internal abstract class LocationWorker
    {
        public enum LocationState
        {
            StartState,
            InitializedState,
            SyncTime,
            InvalidState,
            WorkingState
        }

        public abstract IObservable<LocationState> Run(IScheduler insideCtx, LocationData locationData, HttpModel model, IServiceNotificationService notificationService);

        /// <summary>
        /// Replay of size one means a subscriber that attaches late still gets the most recent
        /// result, and only that one, as long as no subscriber has received it yet.
        /// </summary>
        private readonly ISubject<Results.LocationWorkerResult.Result> _subjResult = new ReplaySubject<Results.LocationWorkerResult.Result>(1);

        private readonly object _resultGate = new object();
        /// <summary>
        /// Set to true once some subscriber has received the latest result; each SetResult clears
        /// it.
        /// </summary>
        private bool _lastResultDelivered;

        public IObservable<Result> ObserveResult => Observable.Create<Result>(observer =>
        {
            lock (_resultGate)
            {
                // A subscriber arriving after the latest result was delivered skips the replayed
                // copy and sees only later results. For example, after SetResult(A) and one
                // delivery, a new subscriber gets nothing until SetResult(B).
                var skip = _lastResultDelivered ? 1 : 0;
                return _subjResult.Skip(skip).Do(_ => _lastResultDelivered = true).Subscribe(observer);
            }
        });

        protected void SetResult(Result res)
        {
            lock (_resultGate)
            {
                // Clearing the flag before OnNext, under the same lock that subscribe takes, keeps
                // the new result replayable to the next subscriber until someone receives it.
                _lastResultDelivered = false;
                _subjResult.OnNext(res);
            }
        }
    }
}
