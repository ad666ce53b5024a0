/*
 * Runs the location while it is in the working state. It starts payment, event-type and
 * location-info services on a private event loop, pushes channel-state changes to the server, and
 * sends a ping on a 5-second interval whose parsed replies are turned into results or service
 * re-checks. Every branch maps to a nullable next state, and the merged stream ends at the first
 * non-null one. Only the unregistered-client reply produces a state, SyncTime. Ending the stream
 * disposes the event loop and the three services.
 */
using System;
using System.Linq;
using System.Net.Http;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using Ixnotro.Cmmunication.Rest.Results;
using Ixnotro.Common.Models;
using Ixnotro.Common.Records;
using Ixnotro.Communication.Common.Types;
using Ixnotro.Communication.Messages;
using Ixnotro.Communication.Models;
using Ixnotro.Communication.Services;
using Loggers;
using UtilsCommon;
using UtilsDisposables;

namespace Ixnotro.Cmmunication.Rest.Location.States
{
    internal class ReadyLocationWorker : LocationWorker, IDisposable
    {
        private readonly HttpClient _http;
        private readonly ServerRequestsService _serversRequests;

        private readonly CompositeTrack _disposables = new CompositeTrack();

        public ReadyLocationWorker(HttpClient http)
        {
            _http = http;
            _serversRequests = new ServerRequestsService();
        }

        public override IObservable<LocationWorker.LocationState> Run(IScheduler insideCtx, LocationData locationData, HttpModel model, IServiceNotificationService notificationService)
        {
            "Ready location worker run".LogDebug();
            var trackCollection = new CompositeTrack();
            // The event loop and the services created below are owned by trackCollection and are
            // disposed when the run ends.
            var scheduler = trackCollection.AddNew(new EventLoopSchedulerExt());
            var paymentService = trackCollection.AddNew(new PaymentService(_http, model));
            var eventTypesService = trackCollection.AddNew(new EventTypesService(_http, model));
            var locationInfoService = trackCollection.AddNew(new LocationInfoService(_http, model));
            // The log run is merged in so it runs alongside this worker, but it always yields null
            // and so never selects a next state.
            var fromlocation = locationData.RunLogs().Select(_ =>
            {
                return (LocationWorker.LocationState?) null;
            }, e =>
            {
                e.Log();
            });

            locationData.ObserveChannelStates.ObserveOnSafe(scheduler).Subscribe(it =>
            {
                // Each channel is keyed by its CloudId with its state as an integer, and
                // ToDictionary throws if two channels share a CloudId.
                var states = it.ToDictionary(i => i.CloudId, i => new RequestChannelState.ChannelStateInfo() {state = (int) i.State.State});
                var message = new MessageChannelState(new RequestChannelState
                                                      {
                                                          states = states},
                                                      model.BaseAddress, model.BaseHeaders, null);
                // The send blocks the event loop thread and its response is not read.
                message.SendSync(_http);
            }, e =>
            {
                e.Log();
            }, trackCollection);

            var fromPayment = paymentService.Run(scheduler).Select(i =>
            {
                // A null payment map is reported as an empty array rather than null.
                var info = i?.Select(it => new StringValueRecord<int>(it.Key, it.Value)).ToArray() ?? new StringValueRecord<int>[0];
                SetResult(LocationWorkerResult.Result.ReturnWithPaid(info));
                return (LocationWorker.LocationState?) null;
            }, e =>
            {
                e.Log();
            });

            var fromLocationInfo = eventTypesService.Run(scheduler).Select(i =>
            {
                SetResult(LocationWorkerResult.Result.ReturnWithEventTypes(i));
                return (LocationWorker.LocationState?) null;
            }, e =>
            {
                e.Log();
            });

            // Values equal to 1u, the value passed to Run, are filtered out, so only a different
            // value is reported as the UI password.
            var fromUiPasswordInfo = locationInfoService.Run(scheduler, 1u).Where(i => i != 1u).Select(i =>
            {
                SetResult(LocationWorkerResult.Result.ReturnWithUiPassword(i));
                return (LocationWorker.LocationState?) null;
            }, e =>
            {
                e.Log();
            });

            // Each ping is sent synchronously on the event loop, and its response is handled on
            // insideCtx.
            var fromServer = ObservableEx.Continue(scheduler, TimeSpan.FromSeconds(5), () => locationData.PingMessage.SendSync(_http)).ObserveOnSafe(insideCtx).Select(response =>
            {
				("\r\nping response:\r\n" + response.RowResponse).LogDebug();
                // ParseResponse yields a sequence that SelectMany flattens, so one ping reply can
                // hold several requests, each matched on its own below.
                return _serversRequests.ParseResponse(response);
            }, e =>
            {
                e.Log();
            }).SelectMany(i => i).Select(resp => resp.Match(r =>
            {
                // The unregistered-client code is the only branch that returns a state, and it
                // ends this worker with SyncTime.
                if (r.Code == ResponseCodes.ClientWasUnRegisteredInServer)
                {
                    return LocationState.SyncTime;
                }

                // A logout is reported as a result, but the worker keeps running.
                if (r.Code == ResponseCodes.UserWasLogout)
                {
                    SetResult(LocationWorkerResult.Result.ReturnWithLogout(Unit.Default));
                }
                return (LocationWorker.LocationState?) null;
            }, id =>
            {
                SetResult(LocationWorkerResult.Result.ReturnWithRequestSnapshot(id));
                return (LocationWorker.LocationState?) null;
            }, b =>
            {
                SetResult(LocationWorkerResult.Result.ReturnWithLogs(Unit.Default));
                return (LocationWorker.LocationState?) null;
            }, i =>
            {
                // A payment request only re-checks the service, and any new data reaches callers
                // through fromPayment.
                paymentService.Check();
                return (LocationWorker.LocationState?) null;
            }, request =>
            {
                // Both fields must parse or the request is dropped without a result; for example,
                // Index "12" gives index 12 while the raw "12" is also kept.
                if (int.TryParse(request.Index, out var index) && DateTime.TryParse(request.Time, out var runTime))
                {
                    var requestModel = new StoredSnapshotInfo(request.ChanId, index, request.Index, request.Time, runTime);

                    SetResult(LocationWorkerResult.Result.ReturnWithRequestStoredSnapshot(requestModel));
                }
                return (LocationWorker.LocationState?) null;
            }, b =>
            {
                // As with payments, these requests only trigger a re-check, and new values arrive
                // through fromLocationInfo and fromUiPasswordInfo.
                eventTypesService.Check();
                return (LocationWorker.LocationState?) null;
            }, b =>
            {
                locationInfoService.Check();
                return (LocationWorker.LocationState?) null;
            }, cloudChan =>
            {
                SetResult(LocationWorkerResult.Result.ReturnWithRequestProfile(cloudChan));
                return (LocationWorker.LocationState?) null;
            }), e =>
            {
                e.Log();
            });
            // Nulls are dropped and Take(1) completes on the first real state, which triggers
            // FinallySafe to dispose everything this run created.
            var main = Observable.Merge(fromServer, fromUiPasswordInfo, fromLocationInfo, fromPayment, fromlocation).Where(i => i.HasValue).Select(i => i.Value, e =>
            {
                e.Log();
            }).Take(1).FinallySafe(trackCollection.Dispose, e => { e.Log();});

            return main;
        }

        public void Dispose()
        {
            _disposables.Dispose();
        }
    }
}
