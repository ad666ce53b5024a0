/*
 * Runs actions one at a time across processes by putting them behind a named system mutex. Each
 * Invoke queues the work on the thread pool, waits for the mutex, runs the action and then
 * releases the mutex. Exceptions from the wait or from the action go to onError rather than to the
 * caller. Invoke returns before the action has run.
 */
using System;
using System.Reactive.Disposables;
using System.Threading;
using System.Threading.Tasks;
using UtilsDisposables;

namespace Ixnotro.Common.Types
{
    public class InterProcessScheduler : IIpcScheduler
    {
        private readonly Mutex _mutex;

        /// <summary>
        /// Instances created with the same name share one mutex, so their actions exclude each
        /// other even when they run in different processes.
        /// </summary>
        public static InterProcessScheduler Create(string name)
        {
            return new InterProcessScheduler(new Mutex(false, name));
        }
        
        protected InterProcessScheduler(Mutex mutex)
        {
            _mutex = mutex;
        }

       
        public void Invoke(Action action, Action<Exception> onError, IDisposableCollection disposables)
        {
            Task.Run(() =>
            {
                try
                {
                    _mutex.WaitOne();
                    action?.Invoke();
                }
                catch (Exception e)
                {
                    onError?.Invoke(e);
                }
                finally
                {
                    _mutex.ReleaseMutex();
                }
                return Disposable.Empty;
            });
        }

    }
}
