/*
 * Sends messages one at a time over a shared HttpClient and hands failed ones to a cache operator.
 * SendMessage pushes into a subject. Run subscribes to that subject, moves each message onto a
 * private event-loop thread and runs its send through FromAsync, and Concat keeps the sends in
 * arrival order. Each response is turned into a typed response and emitted on the stream that Run
 * returns. A message whose send throws, or whose response code is in the resend list, is passed to
 * the cache operator's Store.
 */
using System;
using System.Linq;
using System.Net.Http;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading;
using Ixnotro.Communication.Core.Models;
using Loggers;
using UtilsCommon;
using UtilsDisposables;
using Ixnotro.Communication.Core.Messages.Cache;

namespace Ixnotro.Communication.Core.Messages.MessagesQueues
{
    public class SingleCachedQueue : DisposableBase, ISingleMessageQueue
    {
        private readonly MessageCacheOperator _cacheOperator;
        private IScheduler _ctx;
        private HttpClient _http;
        private ISubject<Message> _subjMsg;
        private readonly ResponseCodes[] _resendOn;
        private readonly IObservable<bool> _onlinestate;

        /// <summary>
        /// Nothing is held in memory here, so the count is always zero.
        /// </summary>
        public int Count => 0;
        private CompositeTrack _disposables = new CompositeTrack();

        public SingleCachedQueue(HttpClient http, ResponseCodes[] resendOn, MessageCacheOperator cacheOperator, IObservable<bool> onlinestate)
        {
            _cacheOperator = cacheOperator;
            // The scheduler belongs to _disposables, so Dispose also ends its event-loop thread.
            _ctx = _disposables.AddNew(new EventLoopScheduler());
            _subjMsg = new Subject<Message>();
            _http = http;
            _resendOn = resendOn;
            _onlinestate = onlinestate;
        }

        public void ResetCache(string guid)
        {

        }

        public IObservable<MessageResponseModel> Run()
        {
            // Messages pushed before Run subscribes are lost, since a plain Subject does not
            // buffer. Each call to Run adds another subscription, so after two calls every message
            // is sent twice.
            var subjResponse = new Subject<MessageResponseModel>();
            var disp = new CompositeTrack();
            var cts = new CancellationTokenSource();
            var tok = cts.Token;
            disp.Add(() =>
            {
                cts.Cancel();
                cts.Dispose();
            });

            _subjMsg
                .Select(msg => new {Message = msg, IsOnline = true})
                .ObserveOnSafe(_ctx)
                .Select(msgState => Observable.FromAsync(async c =>
                    {
                        var msg = msgState.Message;
                        var isOnline = msgState.IsOnline;

                        var store = false;
                        if (isOnline)
                        {
                            ResponseModel respModel = null;
                            try
                            {
                                respModel = await msg.SendAsync(_http, tok);
                            }
                            catch (Exception e)
                            {
                                e.LogDebug1();
                                store = true;
                            }

                            try
                            {
                                if (respModel != null)
                                {
                                    // Conversion and emission have their own try, so a response
                                    // that fails to convert is only logged and skips the resend
                                    // check below.
                                    var msgResponse = TypedResponceUtil.GetTypedResponce(msg, respModel);
                                    subjResponse.OnNext(msgResponse);

                                    // A code from the resend list marks the message for caching
                                    // even though a response arrived.
                                    if (_resendOn.Any(i => i == respModel.Response.Code))
                                        store = true;
                                }
                            }
                            catch (Exception e)
                            {
                                e.LogDebug1();
                            }

                        }
                        else
                        {
                            store = true;
                        }

                        if (store)
                        {
                            try
                            {
                                _cacheOperator.Store(msg);
                            }
                            catch (Exception e)
                            {
                                LoggerEx.Log(e);
                            }
                        }
                    })
                    .Catch<Unit, Exception>(e =>
                    {
                        LoggerEx.Log(e);
                        return Observable.Return(Unit.Default);
                    })
                )
                .Concat()
                .SubscribeSafe(
                    _ => { },
                    e => { LoggerEx.Log(e); }, disp);

            // Disposing disp in the finally callback ends the message subscription and cancels the
            // token used by running sends.
            return subjResponse
                .FinallySafe(
                () => { disp.Dispose(); },
                    e => { LoggerEx.Log(e); });
        }

        public void SendMessage(Message msg)
        {
            _subjMsg.OnNext(msg);
        }

        protected override void Dispose(bool disposing)
        {
            if (!disposing) return;
            _disposables.Dispose(e => { LoggerEx.Log(e); });
        }
    }
}
