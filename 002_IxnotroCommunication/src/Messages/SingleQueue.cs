/*
 * Runs an outgoing message queue served by one background loop. SendMessage adds messages under
 * _sync. It skips a message whose text equals the last text queued for its group, and it trims the
 * oldest entries once the queue exceeds its length limit. Run starts the loop. The loop takes the
 * first due message that is not clutched, sends it, emits the typed result and removes it. It
 * queues the message again when the response code is listed in _resendOn. The queue comes from
 * CachedQueue.Restore when a path is given and is an in-memory CommonQueue otherwise.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using System.Reactive.Subjects;
using System.Reactive.Disposables;

using System.Net.Http;
using System.Linq;
using UtilsDisposables;
using UtilsCommon;
using Ixnotro.Communication.Models;
using Loggers;

namespace Ixnotro.Communication.Messages
{
    public partial class SingleQueue : DisposableBase, ISingleMessageQueue
    {
        readonly HttpClient _http;
        readonly int _queueLength;
        /// <summary>
        /// Response codes that send a message back into the queue after it was sent.
        /// </summary>
        readonly ResponseCodes[] _resendOn;

        readonly QType _type;
        protected readonly IQueue _queue;

        private readonly CompositeTrack _disposables = new CompositeTrack();
        protected readonly object _sync = new object();

        /// <summary>
        /// Holds the last queued text per group id. Entries stay after the message is sent or
        /// trimmed, so identical text for that group stays blocked until ResetCache removes it.
        /// </summary>
        IDictionary<Guid, string> _recentContentMap = new Dictionary<Guid, string>();

        public SingleQueue(HttpClient http, int queueLength,
                ResponseCodes[] resendOn,
                QType type = QType.COMMON,
                string path = null)
        {
            _http  = http;
            _queueLength = queueLength;
            _resendOn = resendOn;
            _type = type;   

            // CreateDirectory does nothing when the directory exists, so Restore always gets an
            // existing directory.
            if (!string.IsNullOrWhiteSpace(path))
            {
                System.IO.Directory.CreateDirectory(path);
                _queue = CachedQueue.Restore(path);
            }
            else
                _queue = new CommonQueue();
        }

        private void ReSend(Message msg)
        {
            // Called only after a listed response code, when the message has already been removed
            // from the queue, so this puts it back.
            ResetCache(msg.UniqueGroupId);
            SendMessage(msg);
        }
        
        /// <summary>
        /// Clears the dedup entry so the next message of this group is queued even with unchanged
        /// content. Locked on _sync.
        /// </summary>
        public void ResetCache(Guid guid)
        {
            lock (_sync)
            {
                if (_recentContentMap.ContainsKey(guid))
                    _recentContentMap.Remove(guid);
            }
        }


        public virtual void SendMessage(Message msg)
        {
            lock (_sync)
            {
                var guid = msg.UniqueGroupId;
                string content = msg.GetStringContent();


                if (_recentContentMap.ContainsKey(guid) && _recentContentMap[guid] == content)
                    return;

                // Trimming runs before the add, so the queue can end one over the limit. With
                // queueLength 10 and 12 queued, the two oldest go and the new message makes 11.
                var diff = _queue.Count - _queueLength;

                if (diff > 0)
                    _queue.RemoveRange(0, diff);

                _recentContentMap[guid] = content;
                _queue.Add(msg);
            }
        }

        public IObservable<MessageResponseModel> Run(int threadsNum)
        {
            var disp = new CompositeTrack();

            var cts = new CancellationTokenSource();
            var tok = cts.Token;
            // Disposing disp cancels the token, which ends the worker loop at its next check.
            disp.Add(Disposable.Create(() => { cts.Cancel(); }));

            return ObservableEx.FinallySafe(SingleTaskProc(tok), disp.Dispose,
                                                        e => LoggerEx.Log(e));
        }

        private IObservable<MessageResponseModel> SingleTaskProc(CancellationToken tok)
        {
            var subjResult = new Subject<MessageResponseModel>();

            Task.Run(() =>
            {
                try
                {
                    while (!tok.IsCancellationRequested)
                    {
                        try
                        {
                            var now = DateTime.UtcNow;
                            var msg = GetNext(now);

                            // Placeholder result, replaced by the real response when a message is
                            // taken.
                            var responseModel = new ResponseModel(new UnknonResponse(), "");
                            var response = new MessageResponseModel(msg, responseModel);

                            if (msg != null)
                            {
                                try
                                {
                                    responseModel = msg.SendSync(_http, true);

                                    response = GetTypedResponce(msg, responseModel);
                                    subjResult.OnNext(response);
                                }
                                finally
                                {
                                    // Release runs even when sending throws, but the exception
                                    // then skips Remove, so the message stays queued.
                                    msg.Release();
                                }

                                Remove(msg);

                                // Resend clears the group's dedup entry first, so the same content
                                // is queued again.
                                if (_resendOn.Any((i) =>
                                {
                                    return i == responseModel.Response.Code;
                                }))
                                {
                                    msg.Reset();
                                    ReSend(msg);
                                }
                            }
                            else
                                Thread.Sleep(20);
                        }
                        catch (TaskCanceledException) { }
                        catch (Exception e)
                        {
                            LoggerEx.Log(e);
                        }
                    }
                }
                catch { }
            });

            return subjResult;
        }

        private Message GetNext(DateTime now)
        {
            lock (_sync)
            {
                // Takes the first message in queue order whose SendAfter is strictly earlier than
                // now and that is not clutched. It clutches that message while still holding
                // _sync.
                var msg =  _queue.FirstOrDefault((it) => it.SendAfter < now && !it.Clutched());
                msg?.Clutch();

                return msg;
            }
        }

        private void Remove(Message msg)
        {
            lock (_sync)
                _queue.Remove(msg);
        }
        
        protected override void Dispose(bool disposing)
        {
            if (!disposing) return;

            _disposables.Dispose(e => LoggerEx.Log(e));
        }

        public enum QType
        {
            COMMON,
            CHANNElDATA,
            CHANNElCOMMON
        }
    }
}
