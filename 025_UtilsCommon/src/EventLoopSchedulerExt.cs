#if true
using System;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using Loggers;
using UtilsDisposables;
using System.Reactive.Linq;

namespace UtilsCommon
{
    public sealed class EventLoopSchedulerExt : DisposableBase, IScheduler
    {
        private EventLoopScheduler _scheduler;

        public bool IsDisposed { get; private set; }

        private readonly object _sync = new object();

        public EventLoopSchedulerExt() : base(null)
        {
            lock (_sync)
            {
                _scheduler = new EventLoopScheduler();
            }
        }

        public IDisposable Schedule<TState>(TState state, Func<IScheduler, TState, IDisposable> action)
        {
            lock (_sync)
            {
                if (IsDisposed)
                {
                    return Disposable.Empty;
                }
                try
                {
                    return _scheduler.Schedule(state, (sch, st) =>
                    {
                        try
                        {
                            return action.Invoke(sch, st);
                        }
                        catch (Exception exc)
                        {
                            LoggerEx.Log(exc);
                        }
                        return Disposable.Empty;
                    });
                }
                catch (Exception e)
                {
                    LoggerEx.Log(e);
                }
                return Disposable.Empty;
            }
        }

        public IDisposable Schedule<TState>(TState state, TimeSpan dueTime, Func<IScheduler, TState, IDisposable> action)
        {
            lock (_sync)
            {
                if (IsDisposed)
                {
                    return Disposable.Empty;
                }
                return _scheduler.Schedule(state, dueTime, action);
            }
        }

        public IDisposable Schedule<TState>(TState state, DateTimeOffset dueTime, Func<IScheduler, TState, IDisposable> action)
        {
            lock (_sync)
            {
                if (IsDisposed)
                {
                    return Disposable.Empty;
                }
                return _scheduler.Schedule(state, dueTime, (sch, st) =>
                {
                    try
                    {
                        return action.Invoke(sch, st);
                    }
                    catch (Exception exc)
                    {
                        LoggerEx.Log(exc);
                    }
                    return Disposable.Empty;
                });
            }
        }

        public DateTimeOffset Now => _scheduler.Now;

        protected override void Dispose(bool disposing)
        {
            if (!disposing)
            {
                return;
            }
            lock (_sync)
            {
                IsDisposed = true;
                _scheduler.Dispose(e => LoggerEx.Log(e));
                _scheduler = null;
            }
        }
    }
}
#endif
