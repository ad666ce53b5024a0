/*
 * Rx helpers for polling a getter on a timer, sharing streams among subscribers, pairing one
 * stream with the latest value of another, and bridging to tasks and cancellation tokens. The
 * polling methods start a background loop at once and push results into a Subject. They end
 * through FinallySafe plus Share, so the loop stops when the shared subscription goes away. Errors
 * are mostly logged through LoggerEx, tagged with the caller file and line that the compiler fills
 * in.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Collections.Generic;
using System.Reactive.Concurrency;
using UtilsDisposables;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using Loggers;

namespace UtilsCommon
{
    public static class ObservableExt
    {
        /// <summary>
        /// The loop starts at call time, not on subscribe, and feeds a plain Subject, so values
        /// pushed before anyone subscribes are lost. With delay 1 s and interval 5 s, values come
        /// at about 1 s, then every 5 s plus the getter's own run time.
        /// </summary>
        public static IObservable<T> Continue<T>(TimeSpan delay, TimeSpan interval, Func<T> syncGetter, [CallerFilePath] string caller = "", [CallerLineNumber] int ln = 0)
        {
            var tokSource = new CancellationTokenSource();
            var tok = tokSource.Token;
            var result = new Subject<T>();
            _ = Task.Run(async () => {
                try
                {
                    await Task.Delay(delay, tok);
                    while (!tok.IsCancellationRequested)
                    {
                        T val = default;
                        try
                        {
                            // A throwing getter is written to the console, and the default value
                            // is still emitted for that tick.
                            val = syncGetter();
                        }
                        catch (Exception e)
                        { Console.WriteLine(e);  }

                        if (tok.IsCancellationRequested)
                            break;
                        result.OnNext(val);

                        await Task.Delay(interval, tok);
                        val = default;
                    }
                }
                catch (TaskCanceledException)
                { }
                catch (Exception e)
                {
                    // Any failure other than cancellation logs, emits one default value and ends
                    // the loop for good.
                    Loggers.LoggerEx.Log(e, $"caller: {caller}, line:{ln}");
                    var val = default(T);
                    result.OnNext(val);
                }
            });

            // When the last subscription ends, the token is cancelled to stop the loop. A later
            // subscriber's end calls Cancel on a disposed source, and FinallySafe logs that error.
            return result.FinallySafe(() => 
            { 
                tokSource.Cancel();
                tokSource.Dispose();
            }, ex => LoggerEx.Log(ex, $"caller: {caller}, line:{ln}"), caller, ln).Share();
        }

        public static IObservable<T> ContinueAsync<T>(IScheduler ctx, TimeSpan interval, Func<Task<T>> syncGetter, [CallerFilePath] string caller = "", [CallerLineNumber] int ln = 0) => ContinueAsync(ctx, TimeSpan.Zero ,interval, syncGetter, caller, ln);

        /// <summary>
        /// Same loop as Continue, but the getter is awaited and each call first yields to ctx, so
        /// it runs on that scheduler. Cleanup cancels and disposes the token through a
        /// CompositeTrack.
        /// </summary>
        public static IObservable<T> ContinueAsync<T> (IScheduler ctx, TimeSpan delay, TimeSpan interval, Func<Task<T>> syncGetter, [CallerFilePath] string caller = "", [CallerLineNumber] int ln = 0)
        {
            var cleanup = new CompositeTrack();
            var tokSource = new CancellationTokenSource();
            cleanup.Add(() => 
            {
                tokSource.Cancel();
                tokSource.Dispose();
            });
            var tok = tokSource.Token;
            var result = new Subject<T>();

            _ = Task.Run(async () =>
            {
                try
                {
                    await Task.Delay(delay, tok);
                    while (!tok.IsCancellationRequested)
                    {
                        T val = default;
                        try
                        {
                            await Scheduler.Yield(ctx); if (syncGetter == null) LoggerEx.LogDebug1("sincGetter == null");
                            // A getter that throws, or whose task faults, is logged and default is
                            // emitted. With a null getter, awaiting the null task throws and takes
                            // the same path.
                            val = await syncGetter?.Invoke();
                        }
                        catch (Exception e)
                        { LoggerEx.Log(e, $"caller: {caller}, line:{ln}"); }


                        if (tok.IsCancellationRequested)
                            break;
                        result.OnNext(val);


                        await Task.Delay(interval, tok);
                        val = default;
                    }
                }
                catch (TaskCanceledException)
                { }
                catch (Exception e)
                {
                    // Unlike Continue, these failures are not logged here; one default is emitted
                    // and the loop ends.
                    var val = default(T);
                    result.OnNext(val);
                }
            }, tok);

            return result.FinallySafe(cleanup.Dispose, ex => LoggerEx.Log(ex, $"caller: {caller}, line:{ln}"), caller, ln).Share();
        }

        /// <summary>
        /// One BehaviorSubject is made per call, so a subscriber gets the latest value seen, or
        /// initial before any, even after a reconnect.
        /// </summary>
        public static IObservable<T> StateShare<T>(this IObservable<T> self, T initial) => self.Multicast(new BehaviorSubject<T>(initial)).RefCount();
        public static IObservable<T> ReplayShare<T>(this IObservable<T> self) => self.Multicast(new ReplaySubject<T>(1)).RefCount();
        /// <summary>
        /// One source subscription is shared: it is made for the first subscriber and disposed when
        /// the last one leaves.
        /// </summary>
        public static IObservable<T> Share<T>(this IObservable<T> self) => self.Publish().RefCount();

        private class Wrap<R>
        {
            public bool HasValue { get; }
            public R Value { get; }
            public Wrap(R value) 
            { 
                HasValue = true; 
                Value = value; 
            }
            public Wrap() { HasValue = false;  }

        }

        /// <summary>
        /// Left values pass through selector with the cached right value. Right values only refresh
        /// the cache, since each becomes a Wrap without a value, which the HasValue filter drops. A
        /// right value equal to default(TR), such as 0 or null, counts as no value.
        /// </summary>
        public static IObservable<R> CombineLatestRight<TL, TR, R>(this IObservable<TL> left, IObservable<TR> right, Func<TL, TR, R> selector, [CallerFilePath] string caller = "", [CallerLineNumber] int ln = 0)
        {
            // One cache per call, shared by every subscription to the result.
            TR rcache = default;

            var rp = right.DoSafe(r => rcache = r, e => LoggerEx.Log(e, $"caller: {caller}, line:{ln}")).
                            Select(_ => new Wrap<R>(), e => LoggerEx.Log(e, $"caller: {caller}, line:{ln}"));

            return Observable.Merge(
                    left.Where(_ => !Equals(rcache, default(TR)), e => LoggerEx.Log(e, $"caller: {caller}, line:{ln}"))
                        .Select(l => selector(l, rcache), e => LoggerEx.Log(e, $"caller: {caller}, line:{ln}")),
                    rp.Where(i => i.HasValue, e => LoggerEx.Log(e, $"caller: {caller}, line:{ln}")).Select(i => i.Value, e => LoggerEx.Log(e, $"caller: {caller}, line:{ln}"))
                    );
        }

        /// <summary>
        /// Right values combine with the latest left, and left values only update the cache. Their
        /// default(R) null is filtered out, which also drops any null the selector returns.
        /// </summary>
        public static IObservable<R> CombineLatestLeft<TL, TR, R>(this IObservable<TL> left, IObservable<TR> right, Func<TL, TR, R> selector) where TL : class where R : class
        {
            TL lcache = null;
            var l = left.DoSafe(l => lcache = l, e => LoggerEx.Log(e)).Select(_ => default(R));
            var r = right.Where(_ => lcache != null, e => LoggerEx.Log(e)).Select(r => selector(lcache, r), e => LoggerEx.Log(e));
            return Observable.Merge(l, r).Where(it => it != default, e => LoggerEx.Log(e));
        }

        public static IObservable<T> DoOnce<T>(this IObservable<T> self, Action<T> act, Action<Exception> onErr, [CallerFilePath] string caller = "", [CallerLineNumber] int ln = 0)
        {
            // The flag is per call, not per subscription, so act runs for the first value across
            // all subscribers and never again, even if it threw.
            bool first = true;
            return self.Select(it => { 
                try
                {
                    if (first)
                    {
                        first = false;
                        act?.Invoke(it);
                    }
                }
                catch (Exception e)
                {
                    LoggerEx.Log(e, $"caller: {caller}, line:{ln}");
                    onErr?.Invoke(e);
                }
                return it; // do not block; 

            });
        }

        /// <summary>
        /// Register's registration is the IDisposable, so unsubscribing unregisters it. A token
        /// that is already cancelled fires at once, and the result ends immediately.
        /// </summary>
        public static IObservable<T> TakeUntilCancelled<T>(this IObservable<T> ob, CancellationToken ct) => ob.TakeUntil(Observable.Create<Unit> (o => ct.Register(()=> { o.OnNext(Unit.Default); o.OnCompleted(); })));

        /// <summary>
        /// Finally runs act on completion, error or disposal. Its exception is logged and handed to
        /// onErr rather than thrown into the pipeline.
        /// </summary>
        public static IObservable<T> FinallySafe<T>(this IObservable<T> source, Action act, Action<Exception> onErr, [CallerFilePath] string caller = "", [CallerLineNumber] int ln = 0) => source.Finally(() => { try { act?.Invoke(); } catch (Exception e) { LoggerEx.Log(e, $"caller: {caller}, line:{ln}"); onErr?.Invoke(e); } });

        /// <summary>
        /// Each collectionChanged tick rebuilds one merged stream from the current items and pushes
        /// it into subjItems, where Switch drops the previous stream. The outer Select yields nulls
        /// that OfType removes, so it only drives the rebuild. Nothing flows before the first tick.
        /// </summary>
        public static IObservable<R> Switch<T, R>(this IEnumerable<T> source, IObservable<Unit> collectionChanged, Func<T, IObservable<R>> observableGetter)
        {
            var subjItems = new Subject<IObservable<R>>();

            return collectionChanged.Select(a => {
                try
                {
                    IObservable<IObservable<R>> o = source.Select(observableGetter).ToObservable();
                    subjItems.OnNext(o.SelectMany(i => i));
                }
                catch (Exception e)
                { Console.WriteLine(e); }

                return default(object);
            }).OfType<R>().Merge(subjItems.Switch());
        }

        public static Task<T> ToTask<T>(this IObservable<T> source, CancellationToken ct)
        {
            var disp = new CompositeTrack();
            var compl = new TaskCompletionSource<T>();
            // The canceled state is set first, so a value arriving later cannot change the
            // outcome.
            ct.Register(() => { compl.TrySetCanceled(ct); disp.Dispose(e => LoggerEx.Log(e)); });
            // Only the first value completes the task. If the source completes with no value or
            // fails, the task faults, and cancelling ct unsubscribes and cancels the task.
            disp.Add(source.Take(1).Subscribe(it => compl.TrySetResult(it), e => compl.TrySetException(e), () => compl.TrySetException(new InvalidOperationException("Sequence contains no elements."))));
            return compl.Task;
        }

    }
}
