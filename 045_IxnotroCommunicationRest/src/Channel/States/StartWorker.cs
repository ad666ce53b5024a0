/*
 * Sends the init channel request when the channel has changed and maps the reply to the next
 * state; an unchanged channel goes straight to PaymentCheckState. Cancellation, a dedicated event
 * loop scheduler and cache management are gathered in one CompositeTrack that is disposed when the
 * sequence ends. The request starts on that scheduler once ObserveInitChannelReady first fires.
 * Its reply is handled on insideCtx, and the sequence completes after the first state it yields.
 */
using System;
using System.Net.Http;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using Ixnotro.Communication.Core.Messages;
using Loggers;
using Ixnotro.Communication.Rest.Results;
using Ixnotro.Communication.Core.Models;
using UtilsDisposables;
using System.Threading;
using System.Threading.Tasks;
using UtilsCommon;
using IScheduler = System.Reactive.Concurrency.IScheduler;

namespace Ixnotro.Communication.Rest.Channel.States
{
    internal class StartWorker : ChannelWorker
    {
        readonly HttpClient _http;

        public StartWorker(HttpClient http)
        {
            _http = http;
        }

        public override IObservable<ChannelState> Run(IScheduler insideCtx, ChannelData data)
        {
            LoggerEx.LogDebug1($"====> {nameof(StartWorker)}");
            if (data.ChannelChanged())
            {
                var c = new CompositeTrack();
                
                var cts = new CancellationTokenSource();
                var tok = cts.Token;
                // Cancel must come before Dispose, since calling Cancel on a disposed
                // CancellationTokenSource throws. Cancelling also signals tok to any SendAsync
                // still running.
                c.Add(() =>
                {
                    cts.Cancel();
                    cts.Dispose();
                });
                
                var ctx = new EventLoopScheduler();
                c.Add(() => ctx.Dispose());
                c.Add(data.RunCacheManagement());
                               
                return data.ObserveInitChannelReady
                    .Take(1) //для перезагрузок
                    .Select(_ => ObservableExt.ContinueAsync(ctx, TimeSpan.FromSeconds(10), () =>
                        {
                            try
                            {
                                LoggerEx.LogDebug1($"Init Channel msg == null:{data.InitChannel == null}");
                                // If InitChannel is null, the conditional access yields null
                                // instead of a task.
                                return data.InitChannel?.SendAsync(_http, tok);
                            }
                            catch (Exception e)
                            {
                                e.Log();
                            }

                            // Reached only when SendAsync throws synchronously. An already
                            // completed task carrying an ERROR response takes the request's place,
                            // and the code switch below maps it to no state.
                            return new TaskCompletionSource<ResponseModel>(new ResponseModel(new Response()
                            {
                                code = (int)ResponseCodes.ERROR,
                                msg = "ERROR"
                            }, "ERROR")).Task;
                        })
                        , (e) =>
                        {
                            e.Log();
                        })
                    .Switch()
                    .Where(i => i != null)
                    .ObserveOnSafe(insideCtx)
                    .Select(i =>
                        {
                            switch (i.Response.Code)
                            {
                                // Failure codes yield null, so no state is produced from this
                                // reply.
                                case ResponseCodes.BUSY:
                                case ResponseCodes.EXPIRED:
                                case ResponseCodes.GENERAL_ERROR:
                                case ResponseCodes.ERROR:
                                    return null;
                                case ResponseCodes.NOT_STARTED:
                                    data.ResetInitChannel();
                                    return ChannelState.WaitSynchronization;
                                // The request-preset result is published before the state is
                                // returned, so it is set before PaymentCheckState is emitted
                                // downstream.
                                case ResponseCodes.OK:
                                    data.InitChannelSuccess();
                                    data.ResetProfileCache();
                                    SetResult(ChannelWorkerResult.Result.ReturnWithRequestPreset(Unit.Default));
                                    return ChannelState.PaymentCheckState;
                                default:
                                    return (ChannelState?)null;
                            }
                        },
                        (e) =>
                        {
                            e.Log();
                        })
                    .Where(i => i.HasValue)
                    .Select(i => i.Value,
                        (e) =>
                        {
                            e.Log();
                        })
                    .Take(1)
                    .FinallySafe(() =>
                        {
                            // Runs on completion, error or unsubscribe, releasing the token
                            // source, scheduler and cache management together.
                            c.Dispose();                            
                        }, 
                        (e) =>
                    {
                        e.Log();
                    });
            }
            else
            {
                // No request is sent and no resources are allocated when the channel has not
                // changed.
                return Observable.Return<ChannelState>(ChannelState.PaymentCheckState);
            }            
        }
    }
}
