/*
 * Runs the location state machine. The machine maps each LocationState to the worker that handles
 * it and chains the workers, so each one's emitted state selects the next. For example, StartState
 * runs InitLocationWorker. A success reply emits InitializedState, which then runs the
 * sync-channels worker. Run reacts to the switch stream inherited from WorkerStatesBase. For each
 * state it records the current state, exposes that worker's results, stops the previous worker and
 * starts the new one. Callers use SwitchStart or SwitchToSyncChannels to push the machine from
 * outside. ObserveLocationResult follows the results of whichever worker is current.
 */
using System;
using System.Collections.Generic;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using UtilsCommon;
using Loggers;
using UtilsDisposables;
using Ixnotro.Communication.Core.Models;
using Ixnotro.Communication.Core.Services;
using Ixnotro.Communication.Rest.Results;

namespace Ixnotro.Communication.Rest.Location.States
{
    internal class LocationWorkerStates : WorkerStatesBase<LocationWorker.LocationState>, IDisposable
    {
        private readonly CompositeTrack _disposables = new CompositeTrack();
        /// <summary>
        /// Holds the result stream of the current worker. Replaying one item lets a late
        /// ObserveLocationResult subscriber attach to the worker that is already running.
        /// </summary>
        private readonly ISubject<IObservable<Results.LocationWorkerResult.Result>> _subjLocationResults =
            new ReplaySubject<IObservable<Results.LocationWorkerResult.Result>>(1);
        
        private readonly IReadOnlyDictionary<LocationWorker.LocationState, LocationWorker> _workersMap;
        private LocationWorker.LocationState _currentState;
        private readonly IScheduler _insideCtx;
        
        /// <summary>
        /// Switch drops the previous worker's result stream whenever a new worker's stream is
        /// published, so only the current worker's results come through.
        /// </summary>
        public IObservable<Results.LocationWorkerResult.Result> ObserveLocationResult => _subjLocationResults.Switch();

        public LocationWorkerStates(
            IScheduler insideCtx,
            InitLocationWorker initLocationWorker,
            SyncChannelsLocationWorker syncChannelsLocationWorker,
            SyncTimeWorker syncTimeWorker,
            InvalidWorker invalidWorker,
            ReadyLocationWorker readyLocationWorker)
        {
            _insideCtx = insideCtx;
            _workersMap = new Dictionary<LocationWorker.LocationState, LocationWorker>
            {
                {LocationWorker.LocationState.StartState, initLocationWorker},
                {LocationWorker.LocationState.InitializedState, syncChannelsLocationWorker},
                {LocationWorker.LocationState.SyncTime, syncTimeWorker},
                {LocationWorker.LocationState.InvalidState, invalidWorker},
                {LocationWorker.LocationState.WorkingState, readyLocationWorker},
            };
        }

        public IObservable<LocationWorker.LocationState> Run(LocationData locationData, IServiceNotificationService notificationService, HttpModel httpmodel)
        {
            var disps = new CompositeTrack();
            var stateDisp = disps.AddNew(new SerialTrack());

            _subjExternalSwitch.ObserveOnSafe(_insideCtx)
                .Subscribe(it =>
                {
                    $"Switch state: {it}".LogDebug1();
                    // All five LocationState values are keys in the map, so this lookup finds a
                    // worker for every enum value.
                    var w = _workersMap[it];
                    _currentState = it;
                    _subjLocationResults.OnNext(w.ObserveResult);

                    // Clearing the slot first releases the previous worker's run before the new
                    // Run call subscribes.
                    stateDisp.Disposable = null;
                    stateDisp.Disposable = w
                        .Run(_insideCtx, locationData, httpmodel, notificationService)
                        .Take(1)
                        .Subscribe(i => Switch(_insideCtx, i), (e) => { e.Log(); });
                }, (e) => { e.Log(); }, disps);

            // The caller receives the switch stream itself. When the caller stops observing it,
            // the internal subscription and the current worker's run are disposed.
            return _subjExternalSwitch.FinallySafe(disps.Dispose, e => { e.Log(); });
        }

        public void SwitchToSyncChannels()
        {
            // The condition passed along holds only when the current state is WorkingState or
            // InvalidState.
            Switch(_insideCtx, LocationWorker.LocationState.InitializedState, () =>
                _currentState == LocationWorker.LocationState.WorkingState ||
                _currentState == LocationWorker.LocationState.InvalidState);
        }

        public void SwitchStart()
        {
            Switch(_insideCtx, LocationWorker.LocationState.StartState);
        }
        
        public void Dispose() => _disposables.Dispose();
    }
}
