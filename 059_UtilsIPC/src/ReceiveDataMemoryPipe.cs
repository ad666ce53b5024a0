/*
 * Receives values of T as a named-pipe client and republishes them as an observable. Start queues
 * a loop on a private event-loop scheduler, and the constructor calls Start itself. The loop
 * connects to the Global-prefixed pipe, deserializes each JSON line and pushes it into a subject.
 * When the stream ends or anything throws, it reconnects. Dispose sets the stop flag before
 * disposing the scheduler.
 */
using System;
using System.IO;
using System.IO.Pipes;
using System.Reactive.Subjects;
using System.Runtime.Serialization.Json;
using Loggers;
using UtilsCommon;
using UtilsDisposables;

namespace UtilsIPC
{
    public class ReceiveDataMemoryPipe<T> : DisposableBase
    {
        #region ReceiveDataMemoryPipe

        private readonly long _buffer;
        private readonly CompositeTrack _disposables = new CompositeTrack();
        private readonly ISubject<T> _subjReceived = new Subject<T>();
        private EventLoopSchedulerExt _ctx;
        private readonly string _pipeName;
        private readonly DataContractJsonSerializer _serializer = new DataContractJsonSerializer(typeof(T));
        /// <summary>
        /// Dispose sets this and both loops on the scheduler thread read it, hence volatile.
        /// </summary>
        private volatile bool _stopped;

        /// <summary>
        /// Subscribers get values delivered through _ctx, the same scheduler the read loop runs on.
        /// </summary>
        public IObservable<T> ObserveValue => _subjReceived.ObserveOnSafe(_ctx);

        public ReceiveDataMemoryPipe(string name, long buffer) : base(null)
        {
            _buffer = buffer;
            _ctx = _disposables.AddNew(new EventLoopSchedulerExt());
            _pipeName = @"Global\" + MemoryPipeUtils.GetPipeName(name);
            Start();
        }

        public void Start()
        {
            _ctx.Invoke(async () =>
            {
                while (!_stopped)
                    try
                    {
                        using (var pipeClient = new NamedPipeClientStream(@".", _pipeName, PipeDirection.InOut, PipeOptions.None))
                        {
                            // Waits at most 1000 ms for the sending side; a timeout throws, is
                            // swallowed below, and the outer loop retries with a fresh client.
                            pipeClient.Connect(1000);

                            using (var sr = new StreamReader(pipeClient))
                            {
                                while (!_stopped)
                                {
                                    // Each line holds one serialized value, matching the sender's
                                    // WriteLine; null means the server closed its end, so the
                                    // inner loop exits and a new connection is made.
                                    var value = await sr.ReadLineAsync();
                                    if (value == null)
                                        break;

                                    using (var stream = new MemoryStream(System.Text.Encoding.UTF8.GetBytes(value)))
                                    {
                                        var frame = (T) _serializer.ReadObject(stream);
                                        _subjReceived.OnNext(frame);
                                    }
                                }
                            }
                        }
                    }
                    catch (Exception)
                    {
                        // ignored
                    }
            }, exception => exception.Log(_pipeName), _disposables);
        }

        #endregion

        #region DisposableBase

        protected override void Dispose(bool disposing)
        {
            if (!disposing)
                return;
            _stopped = true;
            _disposables.Dispose();
        }

        #endregion
    }
}
