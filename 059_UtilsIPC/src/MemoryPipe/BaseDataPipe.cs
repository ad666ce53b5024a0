/*
 * Carries typed values over a named pipe as one UTF-8 JSON object per line. Subclasses supply the
 * pipe stream and CheckConnection. Every operation runs on its own new thread and calls
 * CheckConnection first. It then wraps the shared Pipe in a short-lived StreamReader or
 * StreamWriter that leaves the pipe open. Per-call tracks go into _disposables, so Dispose
 * releases the pipe together with them.
 */
using System;
using System.IO;
using System.IO.Pipes;
using System.Reactive.Concurrency;
using System.Reactive.Subjects;
using System.Runtime.Serialization.Json;
using System.Text;
using Loggers;
using UtilsCommon;
using UtilsDisposables;

namespace UtilsIPC.MemoryPipe
{
    public abstract class BaseDataPipe : IDataReceive, IDataSendReceive, IDataSend
    {
        protected readonly string _name;
        /// <summary>
        /// Owns the pipe stream, which subclass constructors add, and each call's track.
        /// </summary>
        protected readonly CompositeTrack _disposables = new CompositeTrack();
        /// <summary>
        /// Buffer sizes given to every StreamWriter (_sendBuffer) and StreamReader
        /// (_receiveBuffer).
        /// </summary>
        protected readonly int _sendBuffer;
        protected readonly int _receiveBuffer;

        protected BaseDataPipe(string name, int sendBuffer, int receiveBuffer)
        {
            _name = name;
            _sendBuffer = sendBuffer;
            _receiveBuffer = receiveBuffer;
        }

        /// <summary>
        /// Returns a hot Subject fed by a reader loop, so values that arrive before anyone
        /// subscribes are lost. The loop stops with OnError at the first exception.
        /// </summary>
        public IObservable<T> GetObserve<T>()
        {
            var subjReceived = new Subject<T>();
            var serializer = new DataContractJsonSerializer(typeof(T));
            CommonEx
                .Invoke(new NewThreadScheduler(),
                    async () =>
                    {
                        // When ReadLineAsync returns null, the peer has closed its end. The loop
                        // then calls CheckConnection again, which may block until a new peer
                        // connects.
                        while (true)
                        {
                            try
                            {
                                CheckConnection();
                                // leaveOpen is true, so disposing the reader does not close the
                                // shared pipe.
                                using (var reader = new StreamReader(Pipe, Encoding.UTF8, true, _receiveBuffer, true))
                                {
                                    while (await reader.ReadLineAsync() is { } receivedData)
                                    {
                                        // Each line is decoded as one complete JSON object of type
                                        // T.
                                        using (var stream = new MemoryStream(Encoding.UTF8.GetBytes(receivedData)))
                                        {
                                            subjReceived.OnNext((T)serializer.ReadObject(stream));
                                        }
                                    }
                                }
                            }
                            catch (Exception e)
                            {
                                e.LogDebug1();
                                subjReceived.OnError(e);
                                return;
                            }
                        }
                    }, e => e.Log(_name), _disposables);
            return subjReceived;
        }

        /// <summary>
        /// Writes one request line and waits for exactly one reply line. The AsyncSubject keeps the
        /// final value, so a late subscriber still gets it. Every failure becomes OnError rather
        /// than a throw.
        /// </summary>
        public IObservable<R> SendReceive<T, R>(T data)
        {
            var subjDone = new AsyncSubject<R>();
            // This per-call track is disposed through FinallySafe once the returned sequence ends.
            var disposables = _disposables.AddNew(new CompositeTrack());
            CommonEx
                .Invoke(new NewThreadScheduler(),
                    () =>
                    {
                        try
                        {
                            CheckConnection();
                        }
                        catch (Exception e)
                        {
                            e.LogDebug1(_name);
                            subjDone.OnError(e);
                            return;
                        }

                        try
                        {
                            // The writer is disposed before reading starts. AutoFlush pushes the
                            // line out, and leaveOpen keeps the pipe open.
                            using (var writer = new StreamWriter(Pipe, Encoding.UTF8, _sendBuffer, true))
                            {
                                writer.AutoFlush = true;
                                writer.WriteLine(data.SerializeJson());
                            }

                            using (var reader = new StreamReader(Pipe, Encoding.UTF8, true, _receiveBuffer, true))
                            {
                                string serResult = null;

                                try
                                {
                                    serResult = reader.ReadLine();
                                }
                                catch (IOException e)
                                {
                                    e.LogDebug1(_name);
                                    subjDone.OnError(e);
                                    return;
                                }


                                // A null line means the peer closed without replying, and the
                                // caller then gets default(R), for example null for a class or 0
                                // for int.
                                R result = default;
                                if (serResult != null)
                                {
                                    try
                                    {
                                        result = serResult.DeSerializeJson<R>();
                                    }
                                    catch (Exception e)
                                    {
                                        e.LogDebug1(_name);
                                        subjDone.OnError(e);
                                        return;
                                    }
                                }

                                subjDone.OnNext(result);
                                subjDone.OnCompleted();
                            }
                        }
                        catch (Exception e)
                        {
                            e.LogDebug1(_name);
                            subjDone.OnError(e);
                        }
                    },
                    e => e.Log(),
                    disposables);
            return subjDone.FinallySafe(disposables.Dispose, e => e.Log());
        }

        /// <summary>
        /// Works as fire-and-forget: connection and write failures are only logged and never reach
        /// the caller. The returned track belongs to this call.
        /// </summary>
        public IDisposable Send<T>(T data)
        {
            var disposables = _disposables.AddNew(new CompositeTrack());
            CommonEx
                .Invoke(new NewThreadScheduler(),
                    () =>
                    {
                        try
                        {
                            CheckConnection();
                        }
                        catch (Exception e)
                        {
                            e.LogDebug1(_name);
                            return;
                        }

                        try
                        {
                            using (var writer = new StreamWriter(Pipe, Encoding.UTF8, _sendBuffer, true))
                            {
                                writer.AutoFlush = true;
                                writer.WriteLine(data.SerializeJson());
                            }
                        }
                        catch (Exception e)
                        {
                            e.LogDebug1(_name);
                        }
                    },
                    e => e.Log(),
                    disposables);
            return disposables;
        }

        /// <summary>
        /// Both client and server derive pipe names through this method, so equal inputs meet on
        /// the same pipe.
        /// </summary>
        protected static string PrepareName(string name) => @"Global\" + MemoryPipeUtils.GetPipeName(name);

        protected abstract PipeStream Pipe { get; }

        public void Dispose() => _disposables.Dispose();

        /// <summary>
        /// Called before every read or write; it must leave Pipe connected or throw.
        /// </summary>
        protected abstract void CheckConnection();
    }
}
