/*
 * Writes values of T as JSON into a named shared-memory buffer that a receiver with the same
 * channel and endpoint reads, using the same named mutex and auto-reset event for the hand-off.
 * Send only queues work on its own event-loop scheduler. That work starts a fresh thread for each
 * value, which waits for the mutex, writes the text plus a separator char, sets the event and
 * reports through a one-item replay subject. A per-send cancellation token carried in ThreadData
 * is what the mutex wait checks.
 */
using System;
using System.IO.MemoryMappedFiles;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading;
using Loggers;
using UtilsCommon;
using UtilsDisposables;

namespace Ixnotro.Common.Utils.IPCPipes
{
    public class SendMemoryPipe<T> : DisposableBase
    {
        /// <summary>
        /// Bundles the value, the result observer and a cancellation token for one send thread;
        /// disposing it cancels the token source and frees it.
        /// </summary>
        private class ThreadData : IDisposable
        {
            private IDisposable _disp;
            public readonly CancellationToken Tok;

            public T Value { get; }
            public IObserver<bool> Observer { get; }

            public ThreadData(T value, IObserver<bool> observer)
            {
                Value = value;
                Observer = observer;
                var cts = new CancellationTokenSource();
                Tok = cts.Token;
                _disp = Disposable.Create(() =>
                {
                    try { cts.Cancel(); } catch (Exception e) { e.Log(); }
                    try { cts.Dispose(); } catch (Exception e) { e.Log(); }
                });
            }

            public void Dispose()
            {
                _disp.Dispose();
            }
        }

        private readonly Mutex _mutex;
        private readonly EventWaitHandle _event;
        private readonly MemoryMappedFile _memFile;
        private readonly long _bufferBytes;
        private readonly CompositeTrack _disposables = new CompositeTrack();
        private readonly SerialTrack _threadDataDisposable = new SerialTrack();
        private readonly bool _open;
        private readonly string _pipeName;
        private Thread _thrd;
        private EventLoopSchedulerExt _ctx;

        /// <summary>
        /// The naming and open rules match the receiver's: open true needs the mutex and event to
        /// exist already. No thread starts here; a thread exists only while a send is in progress.
        /// </summary>
        public SendMemoryPipe(string chanId, string pipe, long buffer, bool open = false)
        {
            _pipeName = MemoryPipeUtils.GetPipeName(chanId, pipe);
            var mutexName = MemoryPipeUtils.GetMutexName(chanId, pipe);
            var eventName = MemoryPipeUtils.GetEventName(chanId, pipe);
            // The buffer counts the chars of a message; each takes two bytes in the mapping.
            _bufferBytes = buffer * sizeof(char);
            _open = open;
            _memFile = MemoryMappedFile.CreateOrOpen(_pipeName, _bufferBytes);
            _mutex = open ? Mutex.OpenExisting(mutexName) : new Mutex(false, mutexName);
            _event = open ? EventWaitHandle.OpenExisting(eventName) : new EventWaitHandle(false, EventResetMode.AutoReset, eventName);
            _ctx = new EventLoopSchedulerExt();
        }

        public void Send(T val)
        {
            // Send threads race for the mutex, and each write starts at offset 0. If two sends
            // land before the receiver reads, the later one overwrites the earlier one in the
            // buffer.
            _ctx.Schedule(() =>
            {
                try
                {
                    var observer = new ReplaySubject<bool>(1);
                    _thrd = new Thread(ThreadSend);
                    var threadData = new ThreadData(val, observer);
                    // Storing the new ThreadData here is how Dispose reaches the token of the
                    // latest send.
                    _threadDataDisposable.Disposable = threadData;
                    _thrd.Start(threadData);
                    observer
                        .FinallySafe(() =>
                        {
                            _threadDataDisposable.Disposable = null;
                        }, e =>
                        {
                            e.Log($"pipe:{_pipeName}");
                        })
                        .Take(1);
                }
                catch (Exception e)
                {
                    e.Log();
                }
            });
        }

        /// <summary>
        /// Runs on its own thread. The OnCompleted in the last finally means the result observer
        /// completes whether the send wrote, was cancelled or failed.
        /// </summary>
        private void ThreadSend(object inVal)
        {
            var threadData = (ThreadData) inVal;
            var val = threadData.Value;
            var observer = threadData.Observer;
            var cts = threadData.Tok;
            try
            {
                try
                {
                    // Checks the token between one-second waits, so cancelling it ends the wait
                    // within about a second.
                    while (!cts.IsCancellationRequested)
                    {
                        if (_mutex.WaitOne(TimeSpan.FromSeconds(1)))
                            break;
                    }
                    // When the token is cancelled, nothing is written and no result is pushed, so
                    // the observer only completes.
                    if (!cts.IsCancellationRequested)
                    {
                        SendInternal(val);
                        observer.OnNext(true);
                    }
                }
                catch (AbandonedMutexException e)
                {
                    // A WaitOne that throws AbandonedMutexException still gives this thread the
                    // mutex, so the write goes ahead unless the token is cancelled.
                    if (!cts.IsCancellationRequested)
                    {
                        e.Log($"pipe:{_pipeName}");
                        SendInternal(val);
                        observer.OnNext(true);
                    }
                }
                catch (Exception e)
                {
                    e.Log($"pipe:{_pipeName}");
                    // SendInternal catches and logs its own errors, so this path reports false for
                    // failures of the wait itself.
                    observer.OnNext(false);
                }
                finally
                {
                    _mutex.ReleaseMutex();
                }
            }
            catch (Exception e)
            {
                // Catches a failure of the ReleaseMutex in the finally above so that it cannot
                // escape the thread.
                e.Log($"pipe:{_pipeName}");
            }
            finally
            {
                observer.OnCompleted();
            }
        }

        /// <summary>
        /// Example: with buffer 1024 the mapping holds 2048 bytes, so a JSON text of up to 1023
        /// chars fits with its separator. A longer one makes WriteArray throw, which is logged, and
        /// the event is not set, so the receiver does not wake.
        /// </summary>
        private void SendInternal(T val)
        {
            try
            {
                //write serialized value + separator
                var inLocalBuffOutVal = $"{val.SerializeJson()}{MemoryPipeUtils.SeparateChar}".ToCharArray();
                // The write always starts at offset 0. Chars of an older, longer message may
                // remain past the separator, and the receiver ignores them because it stops at the
                // first separator.
                using (var acc = _memFile.CreateViewAccessor(0, _bufferBytes))
                {
                    acc.WriteArray(0, inLocalBuffOutVal, 0, inLocalBuffOutVal.Length);
                    acc.Flush();
                }

                // The event is set while this thread still holds the mutex, so the woken receiver
                // blocks on the mutex until the sender releases it.
                _event.Set();
            }
            catch (Exception e)
            {
                e.Log($"pipe:{_pipeName}");
            }
        }

        /// <summary>
        /// _threadDataDisposable is disposed first, ahead of the handles that a waiting send thread
        /// uses. The shared handles are disposed only when this instance was built with open false.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (!disposing)
                return;
            try
            {
                _threadDataDisposable.Dispose();
            }
            catch (Exception e)
            {
                e.LogChannel($"pipe:{_pipeName}");
            }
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
                // Last come the tracked items and the event-loop scheduler that Send schedules on.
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
