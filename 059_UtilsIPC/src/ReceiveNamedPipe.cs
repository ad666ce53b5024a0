/*
 * Receives values of type T over a named pipe, acting either as the pipe server or as a client
 * connecting to it, and republishes each decoded value through an observable. Init starts a loop
 * on a dedicated event-loop scheduler that connects, raises ObserveReady, then runs ReadLoop until
 * the stream ends, and reconnects after that. Each frame is a four-byte length followed by a
 * BinaryFormatter body restricted by ExpectedTypesBinder. The current stream is shared with
 * Dispose under _sync, so Dispose can cancel the loop and close the stream.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Pipes;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Reflection;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Security.Principal;
using System.Security.AccessControl;
using System.Threading;
using Loggers;
using UtilsCommon;
using UtilsDisposables;
using System.Reactive;

namespace UtilsIPC;

public class ReceiveNamedPipe<T> : DisposableBase, IPipe
{
    public IObservable<bool> ObserveReady => _subjReady;
    public string Name { get; }

    /// <summary>
    /// Values are pushed from the scheduler thread inside ReadLoop; null values are filtered out
    /// here as well as in ReadLoop.
    /// </summary>
    public IObservable<T> ObserveValue => _subjReceived
        .Where(it => it != null)
        .SubscribeOnSafe(TaskPoolScheduler.Default);

    /// <summary>
    /// Replays the last readiness value to late subscribers; only true is ever pushed in the shown
    /// code.
    /// </summary>
    private readonly ISubject<bool> _subjReady = new ReplaySubject<bool>(1);
    private readonly CompositeTrack _disposables = new();

    private readonly ISubject<T> _subjReceived;
    /// <summary>
    /// Upper limit on a frame's declared length; larger frames end the connection in ReadLoop.
    /// </summary>
    private readonly long _bufferBytes;
    private readonly bool _open;
    private readonly bool _reset;
    private readonly string _pipeName;
    private readonly IScheduler _ctx;

    /// <summary>
    /// Set by the connection loops under _sync so Dispose can close whichever stream is live.
    /// </summary>
    private NamedPipeServerStream _serverStream;
    private NamedPipeClientStream _clientStream;

    private readonly object _sync = new();
    private bool _isConnected;
    private CancellationTokenSource _cts;

    public ReceiveNamedPipe(string name, long buffer, bool open, bool reset) : base(name)
    {
        Name = name;
        _bufferBytes = buffer;
        _open = open;
        _reset = reset;
        // One event-loop thread runs the blocking connect and read loop, which keeps that thread
        // busy until cancellation.
        _ctx = new EventLoopScheduler();
        // With reset, a new subscriber sees only later values; otherwise the last received value
        // is replayed to it.
        if (reset)
            _subjReceived = _disposables.AddNew(new Subject<T>());
        else
            _subjReceived = _disposables.AddNew(new ReplaySubject<T>(1));
        _pipeName = MemoryPipeUtils.GetPipeName(name);
    }

    public void Init()
    {
        // The token is checked by every loop between blocking calls; Dispose cancels it.
        _cts = new CancellationTokenSource();
        CancellationToken tok = _cts.Token;

        // open chooses the role: false creates the pipe and waits for a peer, true connects to an
        // existing pipe.
        if (!_open)
            StartServer(tok);
        else
            StartClient(tok);
    }

    #region SERVER MODE: S -> C

    private void StartServer(CancellationToken tok)
    {
        _ctx.Schedule(() =>
        {
            try
            {
                while (!tok.IsCancellationRequested)
                {
                    try
                    {
                        // Grants read/write to the Everyone group so a process under another
                        // account can connect.
                        PipeSecurity pipeSecurity = new PipeSecurity();
                        pipeSecurity.AddAccessRule(
                            new PipeAccessRule(
                                new SecurityIdentifier(WellKnownSidType.WorldSid, null),
                                PipeAccessRights.ReadWrite, AccessControlType.Allow));

                        // Allows one server instance, with byte mode and default buffer sizes; a
                        // new stream is created on every reconnect.
                        using (var serverStream = new NamedPipeServerStream(
                            _pipeName,
                            PipeDirection.In,
                            1,
                            PipeTransmissionMode.Byte,
                            PipeOptions.Asynchronous,
                            0,
                            0,
                            pipeSecurity))
                        {
                            // The stream is published before the blocking wait so Dispose can
                            // close it while no client has connected yet.
                            lock (_sync)
                            {
                                _serverStream = serverStream;
                                _clientStream = null;
                                _isConnected = false;
                            }

                            // ждем клиента
                            serverStream.WaitForConnection();

                            // If cancelled while waiting, the using block closes the stream and no
                            // readiness is signalled.
                            if (tok.IsCancellationRequested)
                                return;

                            lock (_sync)
                            {
                                _isConnected = true;
                            }

                            _subjReady.OnNext(true);

                            // Blocks until the peer disconnects, the stream fails or the token is
                            // cancelled.
                            ReadLoop(serverStream, tok);

                            // если вышли из read-loop: считаем что соединение потеряно / оно закрыто
                            lock (_sync)
                            {
                                _isConnected = false;
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        ex.LogDebug($"ReceiveMemoryPipe ServerLoop pipe:{_pipeName}");
                        // Any failure creating or using the pipe waits one second and then retries
                        // with a fresh stream.
                        Thread.Sleep(1000); // небольшой бэкофф перед переподключением
                    }
                }
            }
            catch (Exception ex)
            {
                ex.LogDebug($"ReceiveMemoryPipe ServerLoop outer pipe:{_pipeName}");
            }
        },
        e => e.Log(), _disposables);
    }

    #endregion

    #region CLIENT MODE: C -> S

    private void StartClient(CancellationToken tok)
    {
        _ctx.Schedule(() =>
        {
            try
            {
                while (!tok.IsCancellationRequested)
                {
                    try
                    {
                        // Connects on the local machine, using the same derived pipe name as the
                        // server side.
                        using (var clientStream = new NamedPipeClientStream(
                            ".",
                            _pipeName,
                            PipeDirection.In,
                            PipeOptions.Asynchronous))
                        {
                            // ждём, пока сервер поднимется
                            while (!tok.IsCancellationRequested)
                            {
                                try
                                {
                                    // Times out after one second so the token is rechecked while
                                    // no server exists yet.
                                    clientStream.Connect(1000);
                                    break;
                                }
                                catch (TimeoutException)
                                {
                                    // ждём результата
                                }
                            }

                            if (tok.IsCancellationRequested)
                                return;

                            lock (_sync)
                            {
                                _clientStream = clientStream;
                                _serverStream = null;
                                _isConnected = true;
                            }

                            _subjReady.OnNext(true);

                            ReadLoop(clientStream, tok);

                            // выходим из read-loop -> считаем, что соединение разорвано
                            lock (_sync)
                            {
                                _isConnected = false;
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        ex.LogDebug($"ReceiveMemoryPipe ClientLoop pipe:{_pipeName}");
                        Thread.Sleep(1000);
                    }
                }
            }
            catch (Exception ex)
            {
                ex.LogDebug($"ReceiveMemoryPipe ClientLoop outer pipe:{_pipeName}");
            }
        },
        e => e.Log(), _disposables);
    }

    #endregion

    #region READ LOOP

    private void ReadLoop(Stream stream, CancellationToken tok)
    {
        // Only the types a T value is made of are built, so a frame naming any other type is
        // refused.
        BinaryFormatter formatter = new BinaryFormatter { Binder = new ExpectedTypesBinder() };

        // Reads frames one after another; the outer loop reconnects after any break.
        while (!tok.IsCancellationRequested && stream.CanRead)
        {
            try
            {
                // читаем длину
                var lenBuf = ReadExact(stream, 4, tok);
                if (lenBuf == null)
                    break;

                // The prefix is read in host byte order; on a little-endian machine the bytes 10
                // 00 00 00 give 16.
                var len = BitConverter.ToInt32(lenBuf, 0);
                // A zero or negative length has no body, so the next four bytes are taken as a new
                // prefix.
                if (len <= 0)
                    continue;
                // A frame longer than the buffer is not read; the connection is dropped instead.
                if (len > _bufferBytes)
                    break;

                // читаем полное тело
                var data = ReadExact(stream, len, tok);
                if (data == null)
                    break;

                using (var ms = new MemoryStream(data))
                {
                    // A binder rejection or a cast failure lands in the general catch below; the
                    // body was already consumed, so the next frame stays aligned.
                    var obj = (T)formatter.Deserialize(ms);
                    if (obj != null)
                        _subjReceived.OnNext(obj);
                }
            }
            catch (IOException)
            {
                // пайп закрылся / отвалился клиент
                break;
            }
            catch (ObjectDisposedException)
            {
                break;
            }
            catch (Exception ex)
            {
                // Logs the bad frame and keeps reading unless the stream can no longer be read.
                ex.LogDebug($"ReceiveMemoryPipe.ReadLoop pipe:{_pipeName}");
                // один плохой кадр - не всё гасим, но если поток дохлый - выходим
                if (!stream.CanRead)
                    break;
            }
        }
    }

    /// <summary>
    /// Fills exactly size bytes, looping over short reads: for size 4, reads returning 3 and then 1
    /// bytes give offset 3 and then 4.
    /// </summary>
    private byte[] ReadExact(Stream stream, int size, CancellationToken tok)
    {
        var buf = new byte[size];
        int offset = 0;

        while (offset < size && !tok.IsCancellationRequested)
        {
            int read = stream.Read(buf, offset, size - offset);
            // A zero-byte read means the peer closed the pipe mid-frame, so the partial buffer is
            // dropped.
            if (read == 0)
                return null; // EOF

            offset += read;
        }

        // Cancellation while filling also yields null, so a partial frame is never deserialized.
        if (tok.IsCancellationRequested)
            return null;

        return buf;
    }

    /// <summary>
    /// Binds T and the types its serialized fields declare, element and generic argument types
    /// included; any other type throws.
    /// </summary>
    private sealed class ExpectedTypesBinder : SerializationBinder
    {
        /// <summary>
        /// Holds every type the binder accepts, built once when the formatter is created.
        /// </summary>
        private readonly HashSet<Type> _expected = new();

        public ExpectedTypesBinder()
        {
            Add(typeof(T));
        }

        private void Add(Type type)
        {
            // HashSet.Add returning false stops the recursion on a type already seen, so
            // self-referencing types do not loop.
            if (type == null || !_expected.Add(type))
                return;
            // Covers element types of arrays, pointers and by-ref types; null for others ends that
            // branch at the null check.
            Add(type.GetElementType());
            foreach (var arg in type.IsGenericType ? type.GetGenericArguments() : Type.EmptyTypes)
                Add(arg);
            // Walks the base chain with DeclaredOnly so private fields of base classes are
            // included once each.
            for (var t = type; t != null; t = t.BaseType)
                foreach (var field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (!field.IsNotSerialized)
                        Add(field.FieldType);
        }

        public override Type BindToType(string assemblyName, string typeName)
        {
            // Resolves by assembly-qualified name; a type that cannot be loaded gives null and is
            // refused like an unexpected one.
            var type = Type.GetType($"{typeName}, {assemblyName}");
            if (type == null || !_expected.Contains(type))
                throw new SerializationException($"Unexpected type {typeName} on the pipe");
            return type;
        }
    }

    #endregion

    #region DISPOSE

    protected override void Dispose(bool disposing)
    {
        if (!disposing)
            return;

        try
        {
            // Cancelling first makes each loop stop at its next token check instead of
            // reconnecting after the streams close.
            _cts?.Cancel();
        }
        catch (Exception e)
        {
            e.Log();
        }

        try
        {
            // Closing the live stream under the lock lets a blocked read or wait end, and avoids
            // racing the loop as it swaps streams.
            lock (_sync)
            {
                _serverStream?.Dispose();
                _clientStream?.Dispose();
            }
        }
        catch (Exception e)
        {
            e.Log();
        }

        try
        {
            // Disposes the subjects and the scheduled work registered through the collection,
            // logging each failure.
            _disposables.Dispose(e => e.Log());
        }
        catch (Exception e)
        {
            e.Log();
        }
    }

    #endregion

}
