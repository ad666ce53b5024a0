using System;
using System.Reactive.Subjects;
using Ixnotro.Communication.Core.Models;
using Ixnotro.Communication.Core.Services;
using Ixnotro.Communication.Rest.Results;

namespace Ixnotro.Communication.Rest.Location.States
{
    internal abstract class LocationWorker
    {
        /// <summary>
        /// Each state names the worker that runs in it, not the step it has finished.
        /// </summary>
        public enum LocationState
        {
            StartState,
            InitializedState,
            SyncTime,
            InvalidState,
            WorkingState,
        }

        /// <summary>
        /// Each call should emit the next state. The caller takes only the first one.
        /// </summary>
        public abstract IObservable<LocationState> Run(
            System.Reactive.Concurrency.IScheduler insideCtx,
            LocationData locationData,
            HttpModel model,
            IServiceNotificationService notificationService);

        /// <summary>
        /// Replay of one lets a subscriber that arrives late still see the latest result.
        /// </summary>
        private readonly ISubject<Results.LocationWorkerResult.Result> _subjResult = new ReplaySubject<Results.LocationWorkerResult.Result>(1);
        
        public IObservable<Results.LocationWorkerResult.Result> ObserveResult => _subjResult;

        protected void SetResult(Results.LocationWorkerResult.Result res)
        {
            _subjResult.OnNext(res);
        }
    }
}
