/*
 * Checks the local clock against the server. It sends the SyncTime request repeatedly with a
 * 5-second interval on a private event loop and takes the first response that yields a state. On a
 * successful reply more than five minutes off UtcNow, it adds an invalid-time notification and
 * yields null, so polling goes on. Otherwise it clears that notification and yields StartState,
 * and any non-success reply also yields StartState.
 */
using System;
using System.Net.Http;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using Ixnotro.Communication.Context;
using Ixnotro.Communication.Messages;
using Ixnotro.Communication.Models;
using Ixnotro.Communication.Services;
using Loggers;
using NotificationService.Contract;
using UtilsCommon;
using UtilsDisposables;
using Ixnotro.Communication;


namespace Ixnotro.Cmmunication.Rest.Location.States
{
    internal class SyncTimeWorker: LocationWorker
    {
        private readonly HttpClient _http;

        public SyncTimeWorker(HttpClient http)
        {
            _http = http;
        }
        public override IObservable<LocationState> Run(IScheduler insideCtx, LocationData locationData, HttpModel model, IServiceNotificationService notificationService)
        {
            CompositeTrack disp = new CompositeTrack();

            var res = ObservableEx
                .Continue(disp.AddNew(new EventLoopSchedulerExt()), TimeSpan.FromSeconds(5),
                    () => locationData.SyncTime.SendSync(_http))
                .ObserveOnSafe(insideCtx)
                .Select(i =>
                {
                    if(i.Response.Code == ResponseCodes.SUCCESSFULLY)
                    {
                        // If the response is not a concrete Response, the code falls through to
                        // StartState without clearing the notification.
                        if((i.Response as Response) is Response response)
                        {
                            // The result is parsed as integer POSIX seconds. Text that is not an
                            // integer makes Int32.Parse throw, and the exception goes to the error
                            // handler.
                            var resTime = ConverterEx.FromPosix(Int32.Parse(response.result.ToString()));
                            // Example: a server time 400 seconds behind gives 400 > 300, so the
                            // notification is added and the request repeats.
                            if (Math.Abs((DateTime.UtcNow - resTime).TotalSeconds) > TimeSpan.FromMinutes(5).TotalSeconds)
                            {
                                InvalidTimeNotifyModel timeNotify = new InvalidTimeNotifyModel(resTime);
                                notificationService.AddNotification(timeNotify);
                                return (LocationState?)null;
                            }
                            notificationService.RemoveNotification(InvalidTimeNotifyModel.TypeId, "");
                            return LocationState.StartState;
                                
                        }
                    }
                    return LocationState.StartState;
                }, e => LoggerEx.Log(e))
                .Where(i=>i.HasValue)
                .Take(1)
                .Select(i=>i.Value, e => LoggerEx.Log(e))
                ;

            // Disposing disp ends the private event loop once a state is taken or the subscription
            // ends.
            return res
                .FinallySafe(() => disp.Dispose(), e => LoggerEx.Log(e));
        }
    }
}
