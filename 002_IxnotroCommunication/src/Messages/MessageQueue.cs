/*
 * Holds outgoing messages in four lists guarded by one lock, and drains them with background
 * worker tasks that send each message, release it, and then drop or requeue it. While a location
 * init is pending, nothing else is sent. Otherwise workers take the first due, unclutched message
 * from pings, then channel inits, then the common queue restored from the given directory. Inits
 * are kept unique (one location, one per channel), while pings and common messages are trimmed
 * from the front against a length cap. Nothing is sent until Run starts workers, and disposing the
 * handle Run returns cancels them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reactive.Disposables;
using System.Threading;
using System.Threading.Tasks;
using Loggers;
using UtilsCommon;
using UtilsDisposables;

namespace Ixnotro.Communication.Messages
{
    class MessageQueue : IDisposable
    {
        /// <summary>
        /// Cap for the ping and common queues; trimming happens before the add, so a queue can hold
        /// queueLength + 1 messages.
        /// </summary>
        private readonly int _queueLength;
        private readonly CommonQueue _commonQueue;
        private readonly CompositeTrack _disposables = new CompositeTrack();
        private readonly object _sync = new object();
        private readonly List<MessageInitLocation> _locationInitQueue = new List<MessageInitLocation>();
        private readonly List<MessagePing> _pingQueue = new List<MessagePing>();
        private readonly List<MessageInitCamera> _channelsInitQueue = new List<MessageInitCamera>();



        internal MessageQueue(string path, int queueLength)
        {
            _queueLength = queueLength;
            // Creates the directory first so Restore has somewhere to read from; CreateDirectory
            // does nothing if the directory already exists.
            Directory.CreateDirectory(path);
            _commonQueue = CommonQueue.Restore(path);
        }

        /// <summary>
        /// Requeues a message whose send asked for a restart; unlike the public Send methods, a
        /// retried init never replaces a newer pending init for the same location or channel.
        /// </summary>
        private void ReSend(Message msg)
        {
            if (msg is MessageInitLocation msgLoc)
            {
                lock (_sync)
                {
                    if (!_locationInitQueue.Any())
                    {
                        _locationInitQueue.Add(msgLoc);
                    }
                }
            }
            else if (msg is MessagePing msgMess)
            {
                SendPingMessage(msgMess);
            }
            else if (msg is MessageInitCamera msgCameraInit)
            {
                lock (_sync)
                {
                    if (!_channelsInitQueue.Any(it => it.ChannelId == msgCameraInit.ChannelId))
                    {
                        _channelsInitQueue.Add(msgCameraInit);
                    }
                }
            }
            else
            {
                SendMessage(msg);
            }
        }

        /// <summary>
        /// Replaces any pending location init so only the latest one is ever sent.
        /// </summary>
        public void SendLocaleInit(MessageInitLocation msg)
        {
            lock (_sync)
            {
                _locationInitQueue.Clear();
                _locationInitQueue.Add(msg);
            }
        }

        /// <summary>
        /// Keeps at most one pending init per channel; a new one for the same ChannelId displaces
        /// the old.
        /// </summary>
        public void SendCameraInit(MessageInitCamera msg)
        {
            lock (_sync)
            {
                _channelsInitQueue.RemoveAll(it => it.ChannelId == msg.ChannelId);
                _channelsInitQueue.Add(msg);
            }
        }

        public void SendPingMessage(MessagePing msg)
        {
            lock (_sync)
            {
                // Example: with queueLength 3 and 5 queued pings, overflow is 2, so the two oldest
                // are dropped, leaving 3, and the add makes 4.
                var overflow = _pingQueue.Count - _queueLength;
                if (overflow > 0)
                {
                    _pingQueue.RemoveRange(0, overflow);
                }

                _pingQueue.Add(msg);
            }
        }

        public void SendMessage(Message msg)
        {
            lock (_sync)
            {
                var overflow = _commonQueue.Count - _queueLength;
                if (overflow > 0)
                {
                    _commonQueue.RemoveRange(0, overflow);
                }

                _commonQueue.Add(msg);
            }
        }

        /// <summary>
        /// All threadsNum workers share one token; a threadsNum of 0 starts no workers.
        /// </summary>
        public IDisposable Run(int threadsNum)
        {
            var disposer = new CompositeTrack();

            var cts = new CancellationTokenSource();
            var tok = cts.Token;

            disposer.Add(Disposable.Create(() =>
            {
                cts.Cancel();
            }));


            Enumerable.Range(0, threadsNum)
                .ForEach(_ => Task.Run(() => this.TaskProc(tok), tok), e => e.Log());

            return disposer;
        }

        private Message GetNext(DateTime now)
        {
            lock (_sync)
            {
                Message msg = _locationInitQueue
                    .FirstOrDefault(it => it.SendAfter < now);

                // A location init that exists but is not yet due blocks every other queue until
                // its SendAfter passes.
                if (msg == null && _locationInitQueue.Any())
                {
                    return null;
                }

                // If another worker already holds the due location init, this worker gets nothing
                // rather than sending lower-priority traffic alongside it.
                if (msg?.Clutched() == true)
                {
                    return null;
                }

                // Priority order is pings, then channel inits, then the common queue; SendAfter
                // must be strictly earlier than now.
                msg = msg
                      ?? _pingQueue.FirstOrDefault(it => it.SendAfter < now && !it.Clutched())
                      ?? _channelsInitQueue.FirstOrDefault(it => it.SendAfter < now && !it.Clutched())
                      ?? _commonQueue.FirstOrDefault(it => it.SendAfter < now && !it.Clutched());

                // Marks the message so concurrent workers skip it until Release is called after
                // the send.
                msg?.Clutch();
                return msg;
            }
        }

        private void Remove(Message msg)
        {
            lock (_sync)
            {
                if (msg is MessageInitLocation msgLoc)
                {
                    _locationInitQueue.Remove(msgLoc);
                }
                else if (msg is MessageInitCamera msgCam)
                {
                    _channelsInitQueue.Remove(msgCam);
                }
                else if (msg is MessagePing ping)
                {
                    _pingQueue.Remove(ping);
                }
                else
                {
                    _commonQueue.Remove(msg);
                }
            }
        }

        private async void TaskProc(CancellationToken tok)
        {
            try
            {
                while (true)
                {

                    // Cancellation is checked once per loop; a cancel during the idle delay
                    // throws, is logged by the inner catch, and then ends the loop here.
                    if (tok.IsCancellationRequested)
                    {
                        break;
                    }
                    try
                    {
                        var now = DateTime.UtcNow;

                        var msg = GetNext(now);
                        if (msg == null)
                        {
                            // Idle polling interval when nothing is due or a location init blocks.
                            await Task.Delay(TimeSpan.FromMilliseconds(200), tok);
                            continue;
                        }

                        Message.MessageSendResult res;
                        try
                        {
                            res = await msg.Send();
                        }
                        finally
                        {
                            // Release runs even if Send throws; in that case Remove is skipped, so
                            // the message stays queued and is picked up again later.
                            msg.Release();
                        }

                        // Removal must come before ReSend, otherwise the location check in ReSend
                        // would still see this message and skip requeueing it.
                        Remove(msg);

                        if (res == Message.MessageSendResult.Restart)
                        {
                            msg.Reset();
                            ReSend(msg);
                        }
                    }
                    catch (Exception e)
                    {
                        e.Log();
                    }
                }
            }
            catch
            {
            }
        }

        public void Dispose()
        {
            _disposables.Dispose();
        }
    }
}
