/*
 * Receives values of T that another process writes into a named shared-memory buffer. A named
 * mutex guards the buffer, and a named auto-reset event announces each write. The constructor
 * opens or creates these three objects and starts a dedicated thread. That thread loops: it waits
 * for the event, takes the mutex, reads and deserializes the buffer, releases the mutex and pushes
 * the result into a subject. Subscribers get results through ObserveValue on its own event-loop
 * scheduler. Dispose stops the loop through a cancellation token.
 */
using System;
using System.IO;
using System.IO.MemoryMappedFiles;
using System.Linq;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Runtime.Serialization.Json;
using System.Text;
using System.Threading;
using Loggers;
using UtilsCommon;
using UtilsDisposables;

namespace Ixnotro.Common.Utils.IPCPipes
{
    public class ReceiveMemoryPipe<T> : DisposableBase
    {
        private readonly Subject<T> _subjReceived;
        
        private readonly DataContractJsonSerializer _serializer = new DataContractJsonSerializer(typeof(T));
        private readonly Mutex _mutex;
        private readonly EventWaitHandle _event;
        private readonly MemoryMappedFile _memFile;
        private readonly long _bufferBytes;
        private readonly bool _open;
        private readonly string _pipeName;
        private readonly CompositeTrack _disposables = new CompositeTrack();
        private CancellationTokenSource _cts;
        private CancellationToken _tok;
        private Thread _thrd;
        private EventLoopSchedulerExt _ctx;
        /// <summary>
        /// Null results are filtered out here. ReceiveInternal returns them for an empty buffer or
        /// unreadable JSON, so with a reference type T subscribers see only values that
        /// deserialized.
        /// </summary>
        public IObservable<T> ObserveValue => _subjReceived.Where(it => it != null).SubscribeOnSafe(_ctx);

        /// <summary>
        /// With open true, the mutex and event must already exist under the derived names, or
        /// OpenExisting throws; the mapping is created or opened either way. The receive thread
        /// starts before the constructor returns.
        /// </summary>
        public ReceiveMemoryPipe(string chanId, string pipe, long buffer, bool open = false)
        {
            _subjReceived = _disposables.AddNew(new Subject<T>());
            var pipeName = MemoryPipeUtils.GetPipeName(chanId, pipe);
            var mutexName = MemoryPipeUtils.GetMutexName(chanId, pipe);
            var eventName = MemoryPipeUtils.GetEventName(chanId, pipe);
            _pipeName = pipeName;
            // The buffer counts chars, as the sender's does.
            _bufferBytes = buffer * sizeof(char);
            _open = open;
            _memFile = MemoryMappedFile.CreateOrOpen(pipeName, _bufferBytes, MemoryMappedFileAccess.ReadWrite);
            _mutex = open ? Mutex.OpenExisting(mutexName) : new Mutex(false, mutexName);
            _event = open ? EventWaitHandle.OpenExisting(eventName) : new EventWaitHandle(false, EventResetMode.AutoReset, eventName);
            _ctx = new EventLoopSchedulerExt();
            Start();
        }

        private void Start()
        {
            _cts = new CancellationTokenSource();
            _tok = _cts.Token;
            _thrd = new Thread(ThreadReceive);
            _thrd.Start();
            // Disposing _disposables runs this, which signals the token that both waiting loops in
            // ThreadReceive check.
            _disposables.Add(Disposable.Create(() =>
            {
                _cts.Cancel();
                _cts.Dispose();
            }));
        }

        /// <summary>
        /// Loops until cancelled; the outer catch swallows any exception inside one pass, so the
        /// thread keeps listening.
        /// </summary>
        private void ThreadReceive()
        {
            while (!_tok.IsCancellationRequested)
            {
                try
                {
                    T val = default;
                    // Waiting in one-second slices lets cancellation stop the thread within about
                    // a second even when no sender signals. The event is auto-reset, so each Set
                    // from a sender wakes one waiting receiver.
                    while (!_tok.IsCancellationRequested)
                    {
                        if (_event.WaitOne(TimeSpan.FromSeconds(1)))
                            break;
                    }
                    if(_tok.IsCancellationRequested)
                        break;
                    try
                    {
                        try
                        {
                            // If the mutex cannot be taken within three seconds, the pass is
                            // dropped and the loop goes back to waiting for the next event.
                            if (!_mutex.WaitOne((int) TimeSpan.FromSeconds(3).TotalMilliseconds))
                                continue;
                            val = ReceiveInternal();
                        }
                        catch (AbandonedMutexException)
                        {
                            // An abandoned mutex is still acquired by this thread, so the buffer
                            // is read as normal.
                            val = ReceiveInternal();
                        }
                        catch (Exception e)
                        {
                            e.Log($"pipe:{_pipeName}");
                        }
                    }
                    finally
                    {
                        _mutex.ReleaseMutex();
                    }
                    // This is published after the finally has run, so subscriber code runs outside
                    // the mutex; a failed read publishes default.
                    _subjReceived.OnNext(val);
                }
                catch{ }
            }
        }

        /// <summary>
        /// Reads the whole mapping, then overwrites its first char with the separator so that a
        /// later read of the same data yields nothing. It returns default for an empty message or
        /// for any failure.
        /// </summary>
        private T ReceiveInternal()
        {
            var log = $"pipe:{_pipeName}";
            try
            {
                log = $"{log}{Environment.NewLine} buff size={_bufferBytes}";
                //read from pipe bufferBytes
                var buff = new char[_bufferBytes];
                using (var acc = _memFile.CreateViewAccessor(0, _bufferBytes))
                {
                    acc.ReadArray(0, buff, 0, (int) _bufferBytes);
                    acc.Flush();
                }

                //write buffer separator for future iterations
                var separatorLocalBuffer = $"{MemoryPipeUtils.SeparateChar}".ToCharArray();
                using (var acc = _memFile.CreateViewAccessor(0, _bufferBytes))
                {
                    acc.WriteArray(0, separatorLocalBuffer, 0, separatorLocalBuffer.Length);
                    acc.Flush();
                }

                //remove leading spaces
                var noLeadingSpaces = buff.SkipWhile(i => i == ' ');

                //take everything until separator char
                var noTrailingSeparator = noLeadingSpaces.TakeWhile(i => i != MemoryPipeUtils.SeparateChar);
                var val = noTrailingSeparator.ToArray();

                // A buffer that starts with the separator gives an empty array and so default.
                // Example: the sender writes {"a":1}¶, and this pass yields the seven chars
                // {"a":1}. The buffer is left as ¶"a":1}¶, which the next pass reads as empty.
                if (val.Length == 0)
                    return default;
                try
                {
                    log = $"{log}{Environment.NewLine}bytes array size ={val.Length}";
                    // The chars are re-encoded as UTF-8 bytes for the JSON serializer.
                    using (var memStream = new MemoryStream(Encoding.UTF8.GetBytes(val)))
                        return (T)_serializer.ReadObject(memStream);
                }
                catch (Exception)
                {
                    // On a parse failure, the raw text goes to the console together with the pipe
                    // name and buffer size. The rethrow lands in the outer catch, which returns
                    // default.
                    var integers = new string(val);
                    log += Environment.NewLine+integers;
                    Console.WriteLine(log);
                    throw;
                }
            }
            catch
            {
            }
            return default;
        }

        protected override void Dispose(bool disposing)
        {
            if (!disposing)
                return;
            // Only an instance built with open false disposes the mutex, event and mapping. Each
            // disposal has its own try, so one failure does not stop the rest.
            if (!_open)
            {
                try
                {
                    _mutex.Dispose();
                }
                catch (Exception e)
                {
                    e.LogChannel($"pipe:{_pipeName}");
                }

                try
                {
                    _event.Dispose();
                }
                catch (Exception e)
                {
                    e.LogChannel($"pipe:{_pipeName}");
                }

                try
                {
                    _memFile.Dispose();
                }
                catch (Exception e)
                {
                    e.LogChannel($"pipe:{_pipeName}");
                }
            }

            try
            {
                // This cancels the receive thread's token; the scheduler behind ObserveValue is
                // disposed after it.
                _disposables.Dispose();
                _ctx.Dispose();
            }
            catch (Exception e)
            {
                e.LogChannel($"pipe:{_pipeName}");
            }
        }
    }
}
