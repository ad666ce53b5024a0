using System;
using System.Collections.Generic;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using Loggers;
using UtilsDisposables;

namespace UtilsCommon
{
    public static class CommonEx
    {
        /// <summary>
        /// Queues act on ctx; an exception from act goes to onErr. Disposing the result cancels the
        /// call if it has not run yet.
        /// </summary>
        public static IDisposable Invoke(this IScheduler ctx, Action act, Action<Exception> onErr) => ctx.Schedule(SchedulerEx.Safe(act, onErr));

        /// <summary>
        /// Same as Invoke, and the pending call is also cancelled when track is disposed.
        /// </summary>
        public static IDisposable Invoke(this IScheduler ctx, Action act, Action<Exception> onErr, IDisposableCollection track) => track.AddNew(ctx.Invoke(act, onErr));

        /// <summary>
        /// Value stored under key, or def when the key is missing.
        /// </summary>
        public static V Get<K, V>(this IReadOnlyDictionary<K, V> self, K key, V def) => self.TryGetValue(key, out var v) ? v : def;

        public static string F(this string format, params object[] args) => string.Format(format, args);
    }

    public static class SchedulerEx
    {
        internal static Action Safe(Action act, Action<Exception> onErr) => () =>
        {
            try { act(); }
            catch (Exception e) { onErr?.Invoke(e); }
        };

        public static IDisposable Schedule(this IScheduler ctx, Action act, Action<Exception> onErr) => ctx.Schedule(Safe(act, onErr));

        public static IDisposable Schedule(this IScheduler ctx, Action act, Action<Exception> onErr, IDisposableCollection track) => track.AddNew(ctx.Schedule(act, onErr));

        public static IDisposable Schedule(this IScheduler ctx, TimeSpan dueTime, Action act, Action<Exception> onErr) => ctx.Schedule(dueTime, Safe(act, onErr));

        public static IDisposable Schedule(this IScheduler ctx, TimeSpan dueTime, Action act, Action<Exception> onErr, IDisposableCollection track) => track.AddNew(ctx.Schedule(dueTime, act, onErr));
    }

    /// <summary>
    /// ObserveOn/SubscribeOn that do not throw on a missing context (SynchronizationContext.Current
    /// is null off the UI thread): the miss is logged with the call site and the stream stays on the
    /// thread that produces it.
    /// </summary>
    public static class ObserveExt1
    {
        public static IObservable<T> ObserveOnSafe<T>(this IObservable<T> source, IScheduler ctx, [CallerLineNumber] int ln = 0, [CallerFilePath] string caller = "")
            => ctx != null ? source.ObserveOn(ctx) : NoContext(source, caller, ln);

        public static IObservable<T> ObserveOnSafe<T>(this IObservable<T> source, SynchronizationContext ctx, [CallerLineNumber] int ln = 0, [CallerFilePath] string caller = "")
            => ctx != null ? source.ObserveOn(ctx) : NoContext(source, caller, ln);

        public static IObservable<T> SubscribeOnSafe<T>(this IObservable<T> source, IScheduler ctx, [CallerLineNumber] int ln = 0, [CallerFilePath] string caller = "")
            => ctx != null ? source.SubscribeOn(ctx) : NoContext(source, caller, ln);

        public static IObservable<T> SubscribeOnSafe<T>(this IObservable<T> source, SynchronizationContext ctx, [CallerLineNumber] int ln = 0, [CallerFilePath] string caller = "")
            => ctx != null ? source.SubscribeOn(ctx) : NoContext(source, caller, ln);

        /// <summary>
        /// Shares one upstream subscription and replays the last bufferSize values to late
        /// subscribers.
        /// </summary>
        public static IObservable<T> ReplayShare<T>(this IObservable<T> self, int bufferSize) => self.Replay(bufferSize).RefCount();

        private static IObservable<T> NoContext<T>(IObservable<T> source, string caller, int ln)
        {
            LoggerEx.Log($"no context to observe on, caller: {caller}, line:{ln}");
            return source;
        }
    }
}
