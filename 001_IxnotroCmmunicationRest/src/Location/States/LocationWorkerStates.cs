/*
 * Runs one location worker per state and moves between them as the workers report new states. Each
 * state value on the switch stream looks up its worker, records it as the current state, publishes
 * that worker's result stream, stops the previous worker's run and starts the new one. The first
 * state a worker emits is passed back through Switch, which re-enters the same handler. Results
 * from the workers are flattened so subscribers always see the stream of the latest worker.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using Ixnotro.Cmmunication.Rest.Results;
using Ixnotro.Communication.Services;
using Loggers;
using UtilsCommon;
using UtilsDisposables;

namespace Ixnotro.Cmmunication.Rest.Location.States
{
    internal class LocationWorkerStates : WorkerStatesBase<LocationWorker.LocationState>, IDisposable
    {
        /// <summary>
        /// Every state that can reach Run must have an entry here, because the indexer in Run
        /// throws for a missing key.
        /// </summary>
        private readonly IReadOnlyDictionary<LocationWorker.LocationState, LocationWorker> _workersMap;

        /// <summary>
        /// Switch drops the previous worker's result stream when a new one is published, and the
        /// replay buffer of one lets late subscribers start at the current worker.
        /// </summary>
        public IObservable<LocationWorkerResult.Result> ObserveLocationResult => _subjLocationResults.Switch();

        private LocationWorker.LocationState _currentState;

        private readonly CompositeTrack _disposables = new CompositeTrack();
        private readonly ISubject<IObservable<LocationWorkerResult.Result>> _subjLocationResults = new ReplaySubject<IObservable<LocationWorkerResult.Result>>(1);

        public LocationWorkerStates(InitLocationWorker initLocationWorker, SyncChannelsLocationWorker syncChannelsLocationWorker,
            SyncTimeWorker syncTimeWorker, InvalidWorker invalidWorker, ReadyLocationWorker readyLocationWorker)
        {
            _workersMap = new Dictionary<LocationWorker.LocationState, LocationWorker>{{LocationWorker.LocationState.StartState, initLocationWorker},
                {LocationWorker.LocationState.InitializedState, syncChannelsLocationWorker},
                {LocationWorker.LocationState.SyncTime, syncTimeWorker},
                {LocationWorker.LocationState.InvalidState, invalidWorker},
                {LocationWorker.LocationState.WorkingState, readyLocationWorker}};
        }
        public IObservable<LocationWorker.LocationState> Run(IScheduler insideCtx, LocationData locationData, IServiceNotificationService notificationService,
            Communication.Models.HttpModel httpmodel)
        {
            var trackCollection = new CompositeTrack();
            var stateDisp = trackCollection.AddNew(new SerialTrack());

            // This subscription is owned by trackCollection, so it lives until the observable
            // returned from Run is finalized.
            _subjExternalSwitch.ObserveOnSafe(insideCtx).Subscribe(it =>
            {
                var worker = _workersMap[it];
                _currentState = it;
                _subjLocationResults.OnNext(worker.ObserveResult);

                // Clearing the slot first releases the previous worker's subscription before the
                // next worker's Run is called.
                stateDisp.Disposable = null;
                // Take(1) keeps only the first state the worker reports; feeding it to Switch
                // starts the next cycle of this handler.
                stateDisp.Disposable = worker.Run(insideCtx, locationData, httpmodel, notificationService).Take(1).Subscribe(i => {Switch(insideCtx, i);}, e =>
                {
                    (e).Log();
                });
            }, e => {e.Log();}, trackCollection);
            // Callers observe the switch stream itself, and when it terminates or is unsubscribed,
            // trackCollection and the state subscription are disposed.
            return _subjExternalSwitch.FinallySafe(trackCollection.Dispose, e => { e.Log();});
        }
        public void SwitchToSyncChannels(IScheduler ctx)
        {
            // The predicate lets the return to InitializedState go ahead only from WorkingState or
            // InvalidState.
            Switch(ctx, LocationWorker.LocationState.InitializedState, () => _currentState == LocationWorker.LocationState.WorkingState || _currentState == LocationWorker.LocationState.InvalidState);
        }
        public void SwitchStart(IScheduler ctx)
        {
            Switch(ctx, LocationWorker.LocationState.StartState);
        }
        public void Dispose()
        {
            _disposables.Dispose();
        }
    }
}
