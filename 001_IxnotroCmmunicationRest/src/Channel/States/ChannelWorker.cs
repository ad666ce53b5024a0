/*
 * Runs a channel state machine in which each ChannelState maps to one ChannelWorker.
 * ChannelWorkerStates.Run reacts to every state that arrives on _subjExternalSwitch, on the given
 * scheduler. For each one it publishes that worker's result stream, runs the worker, and passes
 * the worker's first returned state to Switch. Location states feed Switch as well: WorkingState
 * becomes StartState and any other value becomes StopState. Both subscriptions made in Run are
 * disposed through the Finally on the sequence it returns.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Net.Http;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using Ixnotro.Cmmunication.Rest.Location.States;
using Ixnotro.Cmmunication.Rest.Results;
using Ixnotro.Communication;
using Ixnotro.Communication.Context;
using Ixnotro.Communication.Messages;
using Ixnotro.Communication.Models;
using Ixnotro.Communication.Services;
using Loggers;
using UtilsCommon;
using UtilsDisposables;
using Ixnotro.Storage.Interfaces;




namespace Ixnotro.Cmmunication.Rest.Channel.States
{
    using ChannelWorkerResult = Ixnotro.Cmmunication.Rest.Results.ChannelWorkerResult;

    internal abstract class ChannelWorker 
    {
        /// <summary>
        /// The buffer holds one item, so a subscriber that arrives later still gets the most recent
        /// result this worker set.
        /// </summary>
        private readonly ISubject<ChannelWorkerResult.Result> _subjResult = new ReplaySubject<ChannelWorkerResult.Result>(1);

        public IObservable<ChannelWorkerResult.Result> ObserveResult => _subjResult;

        public enum ChannelState
        {
            StopState,
            StartState,
            PaymentCheckState,
            ErrorState,
            WaitSynchronization
        }

        /// <summary>
        /// Implementations return the next state to move to. ChannelWorkerStates takes only the
        /// first value and then drops the subscription.
        /// </summary>
        public abstract IObservable<ChannelState> Run(IScheduler dataCtx, ChannelData locationData);

        protected void SetResult(ChannelWorkerResult.Result res) => _subjResult.OnNext(res);
    }

    internal class ChannelWorkerStates : WorkerStatesBase<ChannelWorker.ChannelState>, IDisposable
    {
        private readonly IReadOnlyDictionary<ChannelWorker.ChannelState, ChannelWorker> _workersMap;
        private readonly CompositeTrack _disposables = new CompositeTrack();

        private ChannelWorker.ChannelState _currentState;

        /// <summary>
        /// The buffer holds one item, so a late subscriber to ObserveChannelResult still attaches
        /// to the stream of the worker that is currently running.
        /// </summary>
        private readonly ISubject<IObservable<ChannelWorkerResult.Result>> _subjResults =
            new ReplaySubject<IObservable<ChannelWorkerResult.Result>>(1);

        /// <summary>
        /// Switch drops the previous worker's stream each time a new one is published. If the
        /// machine returns to a worker it ran before, that worker's replay subject first re-emits
        /// the last result it set.
        /// </summary>
        public IObservable<ChannelWorkerResult.Result> ObserveChannelResult => _subjResults.Switch();
        
        private ISubject<ChannelWorker> _subjPayment= new ReplaySubject<ChannelWorker>(1);

        public ChannelWorkerStates(StopWorker stopWorker, 
            StartWorker startWorker, 
            CommonWorker commonWorker, 
            ErrorWorker errorWorker,
            WaitSyncWorker waitSync)
        {
            // All five enum values have an entry, so the lookup in Run cannot miss.
            _workersMap = new Dictionary<ChannelWorker.ChannelState, ChannelWorker>
            {
                [ChannelWorker.ChannelState.StopState] = stopWorker,
                [ChannelWorker.ChannelState.StartState] = startWorker,
                [ChannelWorker.ChannelState.ErrorState] = errorWorker,
                [ChannelWorker.ChannelState.PaymentCheckState] = commonWorker,
                [ChannelWorker.ChannelState.WaitSynchronization] = waitSync

            };
        }

        public IObservable<ChannelWorker.ChannelState> Run(IScheduler insideCtx, ChannelData channelData, IObservable<LocationWorker.LocationState> subjLocationStates)
        {
            CompositeTrack disp = new CompositeTrack();
            // Holds the subscription of whichever worker is currently running.
            var stateDisp = disp.AddNew(new SerialTrack());
            _subjExternalSwitch
                .ObserveOnSafe(insideCtx)
                .Subscribe(it =>
                    {

                        ChannelWorker worker = _workersMap[it];
                        // The state is recorded before the worker runs, so the condition in
                        // SwitchToSyncChannel sees the state just entered.
                        _currentState = it;
                        // The new result stream is published before Run is called, so
                        // ObserveChannelResult has already moved to this worker when it can first
                        // set a result.
                        _subjResults.OnNext(worker.ObserveResult);
                        stateDisp.Disposable = null;
						stateDisp.Disposable = worker.Run(insideCtx, channelData)
                            .Take(1)
                            .Subscribe(i =>
                                {
                                    // The worker's chosen state is fed back into Switch, which
                                    // continues the cycle. For example, CommonWorker returning
                                    // WaitSynchronization next runs WaitSyncWorker.
                                    Switch(insideCtx, i);
                                },  
                                e => LoggerEx.Log(e));
                    }, e => LoggerEx.Log(e), disp);

            // Example: SyncTime maps to StopState and WorkingState maps to StartState, so the
            // channel workers run only while the location is working.
            subjLocationStates.Select(i => i != LocationWorker.LocationState.WorkingState
                        ? ChannelWorker.ChannelState.StopState
                        : ChannelWorker.ChannelState.StartState,
                        e => LoggerEx.Log(e))
                    .Subscribe(i => Switch(insideCtx, i), 
                    e => LoggerEx.Log(e),
                    disp);


            // Finally runs when the sequence terminates or the caller unsubscribes. It disposes
            // both the switch subscription and the location-state subscription.
            return _subjExternalSwitch
                .Finally(() => disp.Dispose());
        }

        public void SwitchToSyncChannel(IScheduler ctx)
        {
            // The lambda checks whether _currentState is PaymentCheckState and is passed to Switch
            // together with the StartState target.
            Switch(ctx, ChannelWorker.ChannelState.StartState, () => _currentState == ChannelWorker.ChannelState.PaymentCheckState);
        }

        public void Dispose()
        {
            // The subscriptions created in Run live in its local track and end through the
            // returned sequence, not here.
            _disposables.Dispose();
        }
    }
}
