/*
 * Runs the start step of the location state machine, sending the location's init message over HTTP
 * and turning the server's reply into the next state. If the location has not changed, no request
 * is made and the worker moves straight on to InitializedState. Otherwise it creates a
 * cancellation source and a private event-loop scheduler for the request. Both are bundled into
 * one CompositeTrack, which is released when the returned stream ends. A Logout reply yields no
 * state at all; it is reported instead through the result channel inherited from LocationWorker.
 */
using System;
using System.Net.Http;
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;
using System.Threading;
using UtilsCommon;
using Ixnotro.Communication.Core.Messages;
using Ixnotro.Communication.Core.Models;
using Ixnotro.Communication.Core.Services;
using Ixnotro.Communication.Rest.Results;
using Loggers;
using UtilsDisposables;


namespace Ixnotro.Communication.Rest.Location.States
{
    internal class InitLocationWorker : LocationWorker
    {
        private readonly HttpClient _http;

        public InitLocationWorker(HttpClient http)
        {
            _http = http;
        }

        public override IObservable<LocationState> Run(
            System.Reactive.Concurrency.IScheduler outCtx,
            LocationData locationData,
            HttpModel model,
            IServiceNotificationService notificationService)
        {
            // Skipping the request here also means no scheduler or cancellation source is created
            // for an unchanged location.
            if (!locationData.LocationChanged())
            { 
                return Observable.Return(LocationState.InitializedState);
            }

            var result = new CompositeTrack();

            #region async process
            var cts = new CancellationTokenSource();
            // Cancel runs before Dispose so that a request still in flight sees the token
            // cancelled before its source goes away.
            result.Add(() =>
            {
                cts.Cancel();
                cts.Dispose();
            });
            var sch = new System.Reactive.Concurrency.EventLoopScheduler();
            result.Add(() =>
            {
                sch.Dispose();
            });

            #endregion

            var tok = cts.Token;

            // The send runs on the dedicated scheduler with a ten-second span passed along.
            // Replies are then moved onto the caller's context, so the InitLocationSuccess call
            // below happens there.
            return ObservableExt.ContinueAsync(sch, TimeSpan.FromSeconds(10), () => (locationData.InitLocation as Message)?.SendAsync(_http, tok))
                .ObserveOnSafe(outCtx)
                .Select(i => i.Response?.Code switch
                {
                    ResponseCodes.Success => ((Func<LocationState?>)(() =>
                    {
                        locationData.InitLocationSuccess();
                        return LocationState.InitializedState;
                    })).Invoke(),
                    ResponseCodes.InvalidToken => LocationState.InvalidState,
                    ResponseCodes.WrongTime => LocationState.SyncTime,
                    ResponseCodes.Logout => ((Func<LocationState?>)(() =>
                    {
                        // Logout publishes a ReturnWithLogout result and maps to null, which the
                        // Where filter drops. No next state is emitted for it.
                        SetResult(Results.LocationWorkerResult.Result.ReturnWithLogout(Unit.Default));
                        return null;
                    })).Invoke(),
                    _ => null
                }, (e) =>
                {
                    // Errors thrown while mapping the reply are logged here rather than being
                    // rethrown into the state switch.
                    e.Log();
                })
                .Where(i => i.HasValue)
                .Select(i => i.Value, e =>
                {
                    // Only the first non-null state is taken; the result then disposes, cancelling
                    // the token and tearing down the event loop.
                    e.Log();
                })
                .Take(1)
                .FinallySafe(result.Dispose, e => { e.Log(); });
        }
    }
}
