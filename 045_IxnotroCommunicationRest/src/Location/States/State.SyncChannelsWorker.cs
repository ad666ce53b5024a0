/*
 * Pushes the location's pending channel list to the server and turns the reply into the next
 * location state. When nothing changed it answers WorkingState at once; otherwise it sends on a
 * private event loop, maps the response code to a state or to no transition, and completes on the
 * first real state. A cancellation source and the event loop live only as long as that stream and
 * are released when it ends.
 */
using System;
using System.Net.Http;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;
using System.Threading;
using Ixnotro.Communication.Core.Messages;
using Ixnotro.Communication.Core.Models;
using Ixnotro.Communication.Core.Services;
using Ixnotro.Communication.Rest.Results;
using Loggers;
using Ixnotro.Communication.Rest.Location.States;
using NotificationService.Contract;
using UtilsCommon;
using UtilsDisposables;

namespace Ixnotro.Communication.Rest.Location.States
{
    internal class SyncChannelsLocationWorker : LocationWorker
    {
        
        private readonly HttpClient _http;

        public SyncChannelsLocationWorker(HttpClient http)
        {
            _http = http;
        }

        
        public override IObservable<LocationState> Run(IScheduler outCtx,
                                                       LocationData locationData,
                                                       HttpModel model,
                                                       IServiceNotificationService notificationService)
        {
            if (!locationData.SyncChannelsChanged())
                return Observable.Return(LocationState.WorkingState);

            var compositeDisp = new CompositeTrack();
            var cts = new CancellationTokenSource();
            // Cancelling before disposing lets an in-flight SendAsync observe the token when the
            // stream ends early.
            compositeDisp.Add(() =>
                              {
                                  cts.Cancel();
                                  cts.Dispose();
                              });
            var ctx = new EventLoopScheduler();
            compositeDisp.Add(() => ctx.Dispose());
            var tok = cts.Token;

            // Log emissions become null, so they never pick a state but keep RunLogs subscribed
            // while the sync is pending.
            var logsObs = locationData.RunLogs()
                                      .Select(_ => (LocationState?)null, e => e.Log());

            // Null results are dropped before the switch below dereferences i.Response; Take(1)
            // later ends the chain on the first real state, whose FinallySafe cancels the request
            // and disposes the event loop.
            return ctx.ContinueAsync(TimeSpan.FromSeconds(10),
                                    () => locationData.SyncChannels?.SendAsync(_http, tok))
                      .Where(i => i != null)
                      .ObserveOnSafe(outCtx)
                      .Select(i =>
                       {
                               switch (i.Response.Code)
                               {
                                   // Null means no transition: the stream keeps waiting for
                                   // another result.
                                   case ResponseCodes.SyncChannelsAccessErrors:
                                       return (LocationState?)null;
                                   case ResponseCodes.SyncChannelsValidationErrors:
                                       // The raw reply is parsed into the duplicate-channel list;
                                       // if the response is not a Response, the notification
                                       // receives null.
                                       notificationService.AddDuplicateChannelNotification((i.Response as Response)
                                                                                                           ?.Parse<ResponseDublicateChannels
                                                                                                           >(i.RowResponse));
                                       return LocationState.InvalidState;
                                   case ResponseCodes.AnotherCashdeskError:
                                       return LocationState.SyncTime;
                                   case ResponseCodes.AccessDenied:
                                       
                                       // Signals logout through the worker result rather than a
                                       // state, so no transition follows.
                                       SetResult(LocationWorkerResult.Result
                                                                     .ReturnWithLogout(Unit.Default));
                                       return (LocationState?)null;
                                   case ResponseCodes.IncorrectDate:
                                       return LocationState.InvalidState;
                                   // Any other code, including success, clears the
                                   // duplicate-channel notification and records the sync as done
                                   // before returning WorkingState.
                                   default:
                                       notificationService.RemoveNotification(
                                           DuplicateNotifyModel.TypeId,
                                           "");

                                       locationData.SyncChannelsSuccess();
                                       return LocationState.WorkingState;
                               }
                           },
                                       e => e.Log())
                      .Merge(logsObs)
                      .Where(i => i.HasValue)
                      .Select(i => i.Value, e => e.Log())
                      .Take(1)
                      .FinallySafe(compositeDisp.Dispose, e => e.Log());
        }

    }
}
