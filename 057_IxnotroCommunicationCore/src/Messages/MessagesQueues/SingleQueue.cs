/*
 * Keeps an in-memory queue of outgoing messages and sends them one at a time from a background
 * task that Run starts. SendMessage drops a message whose group already has the same content
 * recorded, trims the oldest entries past the length limit, and then signals the worker. The
 * worker takes the first due, unclutched message, sends it, emits a typed response, removes it and
 * clears its group's record. It requeues the message through SendMessage when the response code is
 * in the resend list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Reactive.Subjects;
using System.Threading;
using System.Threading.Tasks;
using Loggers;
using Newtonsoft.Json;
using UtilsCommon;
using UtilsDisposables;
using Ixnotro.Communication.Core.Models;


namespace Ixnotro.Communication.Core.Messages.MessagesQueues
{
    public class SingleQueue : DisposableBase, ISingleMessageQueue
    {
        public enum QType
        {
            COMMON = 0,
            CACHED = 1
        }

        private readonly HttpClient _http;
        private readonly int _queueLength;
        private readonly ResponseCodes[] _resendOn;
        private readonly QType _type;

        private readonly CompositeTrack _disposables = new CompositeTrack();
        protected readonly IQueue _queue;
        protected readonly object _sync = new object();
        /// <summary>
        /// Counts pending wake-ups: each SendMessage releases once, and the worker waits on it
        /// between empty passes.
        /// </summary>
        private readonly SemaphoreSlim _signal = new SemaphoreSlim(0, int.MaxValue);
        /// <summary>
        /// Maps each group id to the string content of its most recently queued message, so exact
        /// repeats can be dropped.
        /// </summary>
        private IDictionary<string, string> _recentContentMap = new Dictionary<string, string>();

        public SingleQueue(HttpClient http, int queueLength, ResponseCodes[] resendOn, QType type = QType.COMMON)
        {
            _http = http;
            _queueLength = queueLength;
            _resendOn = resendOn;
            _type = type;
            _queue = new CommonQueue();
        }

        public int Count => _queue.Count;

        private void ReSend(Message msg)
        {
            SendMessage(msg);
        }

        public void ResetCache(string uid)
        {
            lock (_sync)
            {
                if(_recentContentMap.ContainsKey(uid))
                    _recentContentMap.Remove(uid);
            }
        }

        public virtual void SendMessage(Message msg)
        {
            lock (_sync)
            {
                var uid = msg.UniqueGroupId;
                var content = msg.GetStringContent();
            
                // A repeat of the content last recorded for this group returns here without
                // queueing or signalling the worker.
                if (_recentContentMap.ContainsKey(uid) && _recentContentMap[uid] == content)
                {
                    return;
                }

                // Trimming happens before the add. With queueLength 10 and 12 queued, the first 2
                // are removed and the new message makes 11, so after this call the queue holds at
                // most queueLength + 1.
                var toRemove = _queue.Count - _queueLength;

                if (toRemove > 0)
                {
                    var removed = _queue.Take(toRemove).ToList();
                    _queue.RemoveRange(0, toRemove);
                    foreach (var old in removed)
                    {
                        // A dropped message's group record is cleared only when no queued message
                        // of that group remains.
                        if (!_queue.Any(it => it.UniqueGroupId == old.UniqueGroupId))
                            _recentContentMap.Remove(old.UniqueGroupId);
                    }
                }

                _recentContentMap[uid] = content;
                _queue.Add(msg);
            }

            // The release wakes a waiting worker at once, instead of after the 100 ms timeout.
            _signal.Release();
        }

        public IObservable<MessageResponseModel> Run()
        {
            var disp = new CompositeTrack();
            var cts = new CancellationTokenSource();
            var tok = cts.Token;
            disp.Add(() =>
            {
                cts.Cancel();
                cts.Dispose();
            });

            return SingleTaskProc(tok)
                .FinallySafe(
                    () => { disp.Dispose(); },
                    e => { LoggerEx.Log(e); });


        }

        private IObservable<MessageResponseModel> SingleTaskProc(CancellationToken tok)
        {
            var subjResult = new Subject<MessageResponseModel>();

            // The worker starts when Run is called, not on subscription, and responses emitted
            // before anyone subscribes to the plain Subject are lost.
            Task.Run(async () =>
            {
                try
                {
                    while (!tok.IsCancellationRequested)
                    {
                        try
                        {
                            var msg = GetNext(DateTime.UtcNow);
                            var respModel = new ResponseModel(new UnknonResponse(), ""); 
                            if (msg != null)
                            {
                                try
                                {
                                    respModel = await msg.SendAsync(_http, tok);
                                    var msgResponse = TypedResponceUtil.GetTypedResponce(msg, respModel);
                                        subjResult.OnNext(msgResponse);
                                }
                                finally
                                {
                                    msg.Release();
                                }

                                // This is reached only if the send returned. If it threw, the
                                // message stays queued, the catch below logs the error and the
                                // loop continues.
                                Remove(msg);

                                if (_resendOn.Any(i => i == respModel.Response.Code))
                                {
                                    msg.Reset();
                                    ReSend(msg);
                                }

                                continue;
                            }

                            // Waits for a new message or at most 100 ms, so messages whose
                            // SendAfter was still in the future are checked again soon.
                            await _signal.WaitAsync(TimeSpan.FromMilliseconds(100), tok).ConfigureAwait(false);
                        }
                        catch (TaskCanceledException e)
                        {
                            e.LogDebug1();
                        }
                        catch (OperationCanceledException e)
                        {
                            if (!tok.IsCancellationRequested)
                                e.LogDebug1();
                        }
                        catch (Exception e)
                        {
                            LoggerEx.Log(e);
                        }
                    }
                }
                catch
                {
                }
            });

            return subjResult;
        }

        private Message GetNext(DateTime now)
        {
            lock (_sync)
            {
                // Only messages whose SendAfter is before now and that are not clutched qualify,
                // and clutching inside the lock stops a second picker from taking the same
                // message.
                var res = _queue.FirstOrDefault(it => it.SendAfter < now && !it.Clutched());
                res?.Clutch();

                return res;
            }
        }

        private void Remove(Message msg)
        {
            lock (_sync)
            {
                _queue.Remove(msg);

                // The lock in ResetCache re-enters _sync, which Monitor allows on the same thread.
                ResetCache(msg.UniqueGroupId);
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (!disposing) return;
            _disposables.Dispose(e => { LoggerEx.Log(e); });
        }
    }
}
