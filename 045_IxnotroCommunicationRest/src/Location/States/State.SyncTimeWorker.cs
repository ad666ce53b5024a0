/*
 * Checks the local clock against the server time and decides when the location may start. A reply
 * whose server time is more than five minutes off raises an invalid-time notification and emits
 * nothing; any other reply emits StartState. The request runs on a private event loop with its own
 * cancellation source, both released when the stream ends.
 */
using System;
using System.Net.Http;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Threading;
using Ixnotro.Communication.Core.Messages;
using Ixnotro.Communication.Core.Models;
using Ixnotro.Communication.Core.Services;
using Loggers;
using Ixnotro.Communication.Rest.Location.States;
using NotificationService.Contract;
using UtilsCommon;
using UtilsDisposables;

namespace Ixnotro.Communication.Rest.Location.States
{
    internal class SyncTimeWorker : LocationWorker
    {
        private readonly HttpClient _http;

        public SyncTimeWorker(HttpClient http)
        {
            _http = http;
        }

        public override IObservable<LocationState> Run(IScheduler outCtx,
                                                       LocationData locationData,
                                                       HttpModel model,
                                                       IServiceNotificationService notificationService)
        {
            var compositeDisp = new CompositeTrack();
            var cts = new CancellationTokenSource();
            // Cancellation precedes disposal so a pending SyncTime send sees the token when the
            // stream is torn down.
            compositeDisp.Add(() =>
                              {
                                  cts.Cancel();
                                  cts.Dispose();
                              });
            var ctx = new EventLoopScheduler();
            compositeDisp.Add(() => ctx.Dispose());
            var tok = cts.Token;

            // There is no Take(1) here, so every result that passes the HasValue filter below is
            // emitted.
            return ctx.ContinueAsync(TimeSpan.FromSeconds(5), () => locationData.SyncTime?.SendAsync(_http, tok))
                      .ObserveOnSafe(outCtx)
                      .Select(i =>
                       {
                               // A null result or response makes this comparison false through ?.
                               // and falls through to StartState.
                               if (i?.Response?.Code == ResponseCodes.Ok && i.Response is Response response)
                               {
                                   var dateServer = int.Parse(response.result.ToString()).FromPosix();
                                   // Example: a server time 400 seconds behind local UTC gives 400
                                   // > 300, so the notice is raised and no state is emitted.
                                   if (Math.Abs((DateTime.UtcNow - dateServer).TotalSeconds) >
                                       TimeSpan.FromMinutes(5).TotalSeconds)
                                   {
                                       var notifyModel = new InvalidTimeNotifyModel(dateServer);
                                       notificationService.AddNotification(notifyModel);

                                       return (LocationState?)null;
                                   }

                                   // Within tolerance, an earlier invalid-time notice is removed
                                   // before starting.
                                   notificationService.RemoveNotification(InvalidTimeNotifyModel.TypeId);
                                   return LocationState.StartState;
                               }


                               // Non-Ok codes and other response types start the location without
                               // touching notifications.
                               return LocationState.StartState;
                           },
                                       e => e.Log())
                      .Where(i => i.HasValue)
                      .Select(i => i.Value, e => e.Log())
                      .FinallySafe(compositeDisp.Dispose, e => e.Log());
        }

    }
}
