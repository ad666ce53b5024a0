/*
 * Performs the location initialization step. If the location has not changed, it reports
 * Initialized at once. Otherwise it sends the init request and turns the first response code that
 * selects a state into the next state. The sequence emits at most one state and then completes.
 */
using System;
using System.Net.Http;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using Ixnotro.Cmmunication.Rest.Results.LocationWorkerResult;
using Ixnotro.Communication.Models;
using Ixnotro.Communication.Services;
using Loggers;
using UtilsCommon;
using UtilsDisposables;

namespace Ixnotro.Cmmunication.Rest.Location.States
{
    internal class InitLocationWorker : LocationWorker
    {
        private readonly HttpClient _http;

        public InitLocationWorker(HttpClient http)
        {
            _http = http;
        }

        public override IObservable<LocationState> Run(IScheduler insideCtx, LocationData locationData, HttpModel model, IServiceNotificationService notificationService)
        {
            // An unchanged location skips the network entirely.
            if (!locationData.LocationChanged())
            {
                return Observable.Return(LocationState.InitializedState);
            }

            // Owns the event loop scheduler created for the send loop; the finally below disposes
            // it.
            var disosables = new CompositeTrack();

            // ObservableEx.Continue is given a 10-second interval and the synchronous send, and
            // results are moved onto insideCtx before the mapping runs.
            var send = ObservableEx.Continue(disosables.AddNew(new EventLoopSchedulerExt()), TimeSpan.FromSeconds(10),
                    () => locationData.InitLocation.SendSync(_http, true))
                .ObserveOnSafe(insideCtx)
                .Select(i =>
                {
                    // Each code maps to a nullable state. Null means this response selects no
                    // state, and the Where below filters it out.
                    switch (i.Response.Code)
                    {
                        case ResponseCodes.Success:
                        {
                            // Success records the init before reporting Initialized.
                            locationData.InitLocationSuccess();
                            return (LocationState?) LocationState.InitializedState;
                        }
                        case ResponseCodes.LocationNotExist:
                        {
                            return (LocationState?) LocationState.InvalidState;
                        }
                        case ResponseCodes.Locked:
                        {
                            // Locked publishes a logout result to ObserveResult subscribers
                            // instead of choosing a state.
                            SetResult(Result.ReturnWithLogout(Unit.Default));
                            return (LocationState?) null;
                        }
                        case ResponseCodes.ServerError:
                        {
                            return null;
                        }
                        case ResponseCodes.ServiceUnavailable:
                        {
                            return (LocationState?) LocationState.SyncTime;
                        }
                    }
                    // Any unlisted code also yields no state.
                    return null;
                }, e => LoggerEx.Log(e))
                .Where(i => i.HasValue)
                .Select(i => i.Value, e => LoggerEx.Log(e))
                .Take(1);

            // Take(1) above ends the sequence on the first non-null state, and the finally action
            // then disposes the scheduler.
            return ObservableEx.FinallySafe(
                send,
                disosables.Dispose,
                e => LoggerEx.Log(e));
        }
    }
}
