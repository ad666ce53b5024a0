/*
 * Synchronises a location's channels and returns the next LocationState. If nothing changed, it
 * emits WorkingState at once. Otherwise it sends the sync request repeatedly with a 10-second
 * interval on its own event loop and maps each response code to an optional state. It also keeps
 * the location log stream running, mapping its items to null, and takes the first non-null state.
 * The event loop is disposed when the sequence ends.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Net.Http;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using Ixnotro.Cmmunication.Rest.Results;
using Ixnotro.Communication.Context;
using Ixnotro.Communication.Messages;
using Ixnotro.Communication.Models;
using Ixnotro.Communication.Services;
using Ixnotro.Storage.Interfaces;
using Loggers;
using NotificationService.Contract;
using UtilsCommon;
using UtilsDisposables;
using Ixnotro.Communication;


namespace Ixnotro.Cmmunication.Rest.Location.States
{
    internal class SyncChannelsLocationWorker : LocationWorker
    {
        private readonly HttpClient _http;

        public SyncChannelsLocationWorker(HttpClient http)
        {
            _http = http;
        }

        public override IObservable<LocationState> Run(IScheduler insideCtx, LocationData locationData, HttpModel model, IServiceNotificationService notificationService)
        {

            if (!locationData.SyncChannelsChanged())
                return Observable.Return(LocationState.WorkingState);

            CompositeTrack disp = new CompositeTrack();
            // The sync requests run on this separate loop, which disp owns, while responses are
            // handled on insideCtx.
            EventLoopSchedulerExt ctx = disp.AddNew(new EventLoopSchedulerExt());
            // Every log item becomes null, so the logs never supply the single state taken below,
            // but they stay subscribed while syncing.
            var dummyLogs = locationData.RunLogs()
                .Select(_ => (LocationState?)null, e => LoggerEx.Log(e))
                ;

            // When SyncChannels is null the lambda yields null, and the Where drops it.
            var res = Observable
                .Merge(
                    ObservableEx.Continue(ctx, TimeSpan.FromSeconds(10),
                            () => locationData.SyncChannels?.SendSync(_http))
                        .Where(_=>_!=null)
                        .ObserveOnSafe(insideCtx)
                        .Select(i =>
                        {
                            switch (i.Response.Code)
                            {
                                case ResponseCodes.NO_CONTENT_ON_SERVER:
                                    return LocationState.InvalidState;
                                case ResponseCodes.IN_PROGRESS:
                                    // A null here means no state is emitted, so polling continues
                                    // on the next request.
                                    return (LocationState?)null;
                                case ResponseCodes.PRODUCTS_INCLUDE_DUPLICATE_CHANNEL:
                                    // If the response is not a concrete Response, dupErrRes is
                                    // null and is still passed to the notification service.
                                    var dupErrRes = (i.Response as Response)?.Parse<ResponseDublicateChannels>(i.RowResponse);
                                    notificationService.AddDuplicateChannelNotification(dupErrRes);
                                    return LocationState.InvalidState;
                                case ResponseCodes.WRONG_TIME_STAMP:
                                    return LocationState.SyncTime;
                                case ResponseCodes.AUTH_TOKEN_ERROR:
                                    // A logout result is reported, but null is returned, so no
                                    // state is emitted for this response.
                                    SetResult(LocationWorkerResult.Result.ReturnWithLogout(Unit.Default));
                                    return (LocationState?)null;
                                default:
                                    // Every other code, including success, clears the
                                    // duplicate-channel notification and marks the sync as done.
                                    notificationService.RemoveNotification(DuplicateNotifyModel.TypeId, "");
                                    locationData.SyncChannelsSuccess();
                                    return LocationState.WorkingState;
                            };
                        }, e => LoggerEx.Log(e)),
                    dummyLogs
                )
                .Where(i => i.HasValue)
                .Select(i=>i.Value, e => LoggerEx.Log(e))
                .Take(1)
                ;

            // Disposing disp ends the event loop after the first state is taken, after an error,
            // or on unsubscribe.
            return res
                .FinallySafe(() => disp.Dispose(), e => LoggerEx.Log(e));
        }
    }
}
