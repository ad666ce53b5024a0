/*
 * Runs the channel state machine by handing control to one ChannelWorker per state. Each switch
 * looks up the worker, publishes its result stream and starts its Run, whose first emitted state
 * requests the next switch. Location states drive it from outside: WorkingState asks for
 * StartState and any other location state asks for StopState. Results from whichever worker is
 * current are exposed as one stream.
 */
using System;
using System.Collections.Generic;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using Ixnotro.Communication.Rest.Location.States;
using UtilsCommon;
using UtilsDisposables;
using Loggers;
using Ixnotro.Communication.Rest.Results;
using ChannelWorkerResult = Ixnotro.Communication.Rest.Results.ChannelWorkerResult;

namespace Ixnotro.Communication.Rest.Channel.States
{
    /// <summary>
    ///     Channel Worker
    /// </summary>
    internal class ChannelWorkerStates : WorkerStatesBase<ChannelWorker.ChannelState>,
                                         IDisposable
    {
        /// <summary>
        /// Covers all five ChannelState values, so the lookup in Run cannot miss for a defined
        /// state; PaymentCheckState is served by the CommonWorker.
        /// </summary>
        private readonly IReadOnlyDictionary<ChannelWorker.ChannelState, ChannelWorker> _workersMap;

        public ChannelWorkerStates(StopWorker stopWorker,
                                   StartWorker startWorker,
                                   CommonWorker commonWorker,
                                   ErrorWorker errorWorker,
                                   WaitSyncWorker waitSync)
        {
            _workersMap = new Dictionary<ChannelWorker.ChannelState, ChannelWorker>
                          {
                                  [ChannelWorker.ChannelState.StopState] = stopWorker,
                                  [ChannelWorker.ChannelState.StartState] = startWorker,
                                  [ChannelWorker.ChannelState.ErrorState] = errorWorker,
                                  [ChannelWorker.ChannelState.PaymentCheckState] = commonWorker,
                                  [ChannelWorker.ChannelState.WaitSynchronization] = waitSync
                          };
        }

        /// <summary>
        /// Starts as StopState, the enum's zero value, until the first switch; SwitchToSyncChannel
        /// reads it.
        /// </summary>
        private ChannelWorker.ChannelState _currentState;

        /// <summary>
        /// Switch drops the previous worker's results whenever a new stream is published, and the
        /// buffer of one lets a late subscriber attach to the active worker.
        /// </summary>
        public IObservable<ChannelWorkerResult.Result>
                ObserveChannelResult => _subjResults.Switch();

        private readonly CompositeTrack _disposables = new CompositeTrack();

        private readonly ISubject<IObservable<ChannelWorkerResult.Result>>
                _subjResults = new ReplaySubject<IObservable<ChannelWorkerResult.Result>>(1);

        public IObservable<ChannelWorker.ChannelState> Run(IScheduler insideCtx,
                                                           ChannelData channelData,
                                                           IObservable<LocationWorker.LocationState>
                                                                   subjLocationStates)
        {
            // Owns both subscriptions made below plus the active worker run; it is disposed only
            // when the returned stream ends, not by Dispose.
            var compositeDisp = new CompositeTrack();
            var stateDisp = compositeDisp.AddNew(new SerialTrack());


            _subjExternalSwitch.ObserveOnSafe(insideCtx)
                               .Subscribe(it =>
                                              {
                                                  $"External switch to: {it}".LogDebug1();
                                                  // The recorded state and the published result stream
                                                  // are updated before the worker starts, so results
                                                  // it sets during Run reach current subscribers.
                                                  var workerNext = _workersMap[it];
                                                  _currentState = it;
                                                  _subjResults.OnNext(workerNext.ObserveResult);
                                                  // Clearing the slot first lets the previous worker's
                                                  // run go before the next worker's Run and Subscribe
                                                  // execute, because the right-hand side below is
                                                  // evaluated before it is stored.
                                                  stateDisp.Disposable = null;
                                                  // Only the worker's first emitted state is taken; it
                                                  // is passed to Switch with no guard, unlike
                                                  // SwitchToSyncChannel.
                                                  stateDisp.Disposable = workerNext.Run(insideCtx, channelData)
                                                                                   .Take(1)
                                                                                   .Subscribe(i =>
                                                                                                  {
                                                                                                      $"internal switch to: {i}".LogDebug1();
                                                                                                      Switch(insideCtx,
                                                                                                              i,
                                                                                                              null);
                                                                                                  },
                                                                                                  e => e.Log());
                                              },
                                              e => e.Log(),
                                              compositeDisp);


            // Example: a location moving to SyncTime or InvalidState requests StopState, and one
            // moving to WorkingState requests StartState.
            subjLocationStates.Select(i => i != LocationWorker.LocationState.WorkingState
                                                       ? ChannelWorker.ChannelState.StopState
                                                       : ChannelWorker.ChannelState.StartState,
                                           e => e.Log())
                              .Subscribe(i => Switch(insideCtx, i),
                                             e => e.Log(),
                                             compositeDisp);


            // Both subscriptions above are made as soon as Run is called; the returned stream is
            // the inherited external switch, and its end disposes them along with the active
            // worker run.
            return _subjExternalSwitch.Finally(compositeDisp.Dispose);
        }


        public void SwitchToSyncChannel(IScheduler ctx)
        {
            // Requests StartState with a guard that holds only while the current state is
            // PaymentCheckState.
            Switch(ctx, ChannelWorker.ChannelState.StartState,
                    () => _currentState == ChannelWorker.ChannelState.PaymentCheckState);
        }

        public void Dispose()
        {
            _disposables.Dispose();
        }

        private ISubject<ChannelWorker> _subjPayment = new ReplaySubject<ChannelWorker>(1);
    }
}
