#if true
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Threading.Tasks;
using System.Reactive.Threading.Tasks;
using System.Reactive.Subjects;
using System.Reactive;
using System.Threading;
using System.Diagnostics;
using System.Reactive.Concurrency;
using Loggers;
using UtilsDisposables;

namespace UtilsCommon
{
    /// <summary>
    /// Older twin of ObservableExt. Members that ObservableExt repeats with the same signature
    /// (Share, Switch, TakeUntilCancelled, CombineLatestLeft, ToTask) are plain static methods
    /// here, so extension calls resolve to ObservableExt instead of being ambiguous.
    /// </summary>
    public static class ObservableEx
    {
        class Wrap<R>
        {
            public bool HasValue { get; }
            public R Value { get; }

            public Wrap(R value)
            {
                this.HasValue = true;
                this.Value = value;
            }

            public Wrap()
            {
                this.HasValue = false;
            }
        }


        /// <param name="maxBuffer">though queued 'count' exceeds this value, will be discarded</param>
        public static IObservable<T> Organize<T>(this IObservable<T> self, TimeSpan interval, int maxBuffer)
        {
            UtilsDisposables.CompositeTrack disp = new UtilsDisposables.CompositeTrack();
            Subject<T> subjBuffered = new Subject<T>();

            var ctx = disp.AddNew(new EventLoopSchedulerExt());

            Queue<T> cache = new Queue<T>();

            Action<T> actBuffer = i =>
            {
                cache.Enqueue(i);
                if (cache.Count > maxBuffer)
                {
                    cache.Dequeue();
                }
                Console.WriteLine("Enqueue");
            };

            self.ObserveOnSafe(ctx).Subscribe(actBuffer, e => LoggerEx.Log(e), disp);

            Action<long> actrelax = _ =>
            {
                Console.WriteLine($"q count : {cache.Count}");
                if (cache.Count > 0)
                {
                    Console.WriteLine("Dequeue");
                    subjBuffered.OnNext(cache.Dequeue());
                }
            };

            Observable.Interval(interval).ObserveOnSafe(ctx).Subscribe(actrelax, e => LoggerEx.Log(e), disp);

            return subjBuffered.FinallySafe(() => disp.Dispose(), e => LoggerEx.Log(e));
        }

        /// <summary>
        /// the syncGetter is invoked on non-UI threads
        /// </summary>
        public static IObservable<T> Continue<T>(TimeSpan interval, Func<T> syncGetter)
        {
            return Continue(TimeSpan.Zero, interval, syncGetter);
        }

        public static IObservable<T> Continue<T>(TimeSpan delay, TimeSpan interval, Func<T> syncGetter)
        {
            CancellationTokenSource tokSource = new CancellationTokenSource();
            CancellationToken tok = tokSource.Token;
            ReplaySubject<T> result = new ReplaySubject<T>(1);

            Task.Run(async () =>
            {
                try
                {
                    await Task.Delay(delay, tok);
                    while (!tok.IsCancellationRequested)
                    {
                        T obj = default(T);
                        try
                        {
                            obj = syncGetter();
                        }
                        catch (Exception e)
                        {
                            Console.WriteLine(e);
                        }
                        if (tok.IsCancellationRequested)
                        {
                            break;
                        }
                        result.OnNext(obj);
                        await Task.Delay(interval, tok);
                    }
                }
                catch (TaskCanceledException)
                {

                }
                catch (Exception e)
                {
                    LoggerEx.Log(e);
                    result.OnNext(default(T));
                }
            });

            return result.FinallySafe(() =>
            {
                tokSource.Cancel();
                tokSource.Dispose();
            }, e => LoggerEx.Log(e));
        }

        public static IObservable<T> Continue<T>(IScheduler ctx, TimeSpan interval, Func<T> syncGetter)
        {
            return Continue(ctx, TimeSpan.Zero, interval, syncGetter);
        }

        public static IObservable<T> Continue<T>(IScheduler ctx, TimeSpan delay, TimeSpan interval, Func<T> syncGetter)
        {
            CompositeTrack disp = new CompositeTrack();
            CancellationTokenSource tokSource = new CancellationTokenSource();
            CancellationToken tok = tokSource.Token;
            Subject<T> result = new Subject<T>();

            Task.Run(async () =>
            {
                try
                {
                    await Task.Delay(delay, tok);
                    while (!tok.IsCancellationRequested)
                    {
                        T obj = default(T);
                        try
                        {
                            obj = syncGetter();
                        }
                        catch (Exception e)
                        {
                            Console.WriteLine(e);
                        }
                        if (tok.IsCancellationRequested)
                        {
                            break;
                        }
                        result.OnNext(obj);
                        await Task.Delay(interval, tok);
                    }
                }
                catch (TaskCanceledException)
                {

                }
                catch (Exception e)
                {
                    LoggerEx.Log(e);
                    result.OnNext(default(T));
                }
            }, tok);

            return result.ObserveOnSafe(ctx).FinallySafe(() =>
            {
                tokSource.Cancel();
                tokSource.Dispose();
                disp.Dispose();
            }, e => LoggerEx.Log(e));
        }

        /// <summary>
        /// the syncGetter is called on a non-UI thread.
        /// </summary>
        public static IObservable<T> Continue<T>(IScheduler ctx, TimeSpan interval, Func<Task<T>> syncGetter)
        {
            return Continue(ctx,TimeSpan.Zero, interval, syncGetter);
        }

        /// <summary>
        /// the syncGetter is called on a non-UI thread.
        /// </summary>
        /// <param name="ctx">the subscribeOn context</param>
        /// <param name="delay">initial delay time</param>
        /// <param name="interval">each invoke interval</param>
        /// <param name="syncGetter">the bottom layer getter</param>
        public static IObservable<T> Continue<T>(IScheduler ctx, TimeSpan delay, TimeSpan interval, Func<Task<T>> syncGetter)
        {
            CancellationTokenSource tokSource = new CancellationTokenSource();
            CancellationToken tok = tokSource.Token;
            Subject<T> result = new Subject<T>();

            ctx.Invoke(async () =>
            {
                try
                {
                    await Task.Delay(delay, tok);
                    while (!tok.IsCancellationRequested)
                    {
                        T obj = default(T);
                        try
                        {
                            if (syncGetter != null)
                            {
                                obj = await syncGetter();
                            }
                        }
                        catch (Exception e)
                        {
                            Console.WriteLine(e);
                        }
                        if (tok.IsCancellationRequested)
                        {
                            break;
                        }
                        result.OnNext(obj);
                        await Task.Delay(interval, tok);
                        obj = default(T);
                    }
                }
                catch (TaskCanceledException)
                {

                }
                catch (Exception e)
                {
                    LoggerEx.Log(e);
                    result.OnNext(default(T));
                }
            }, e => LoggerEx.Log(e));

            return result.FinallySafe(() =>
            {
                tokSource.Cancel();
                tokSource.Dispose();
            }, e => LoggerEx.Log(e));
        }

        /// <summary>
        /// ex : .Changed((i, j) => i.name.Value == j.name.Value)
        /// </summary>
        public static IObservable<T> Changed<T>(this IObservable<T> source, Func<T, T, bool> comparer)
        {
            // Each subscription gets its own previous value.
            return Observable.Defer(() =>
            {
                T prev = default(T);
                bool inited = false;
                return source
                    .Where(i =>
                    {
                        bool pass = true;
                        if (inited)
                        {
                            pass = !comparer(prev, i);
                        }
                        prev = i;
                        inited = true;
                        return pass;

                    })
                    .Do(i => { Console.WriteLine($"has pass criteria.  {i}"); });
            });
        }

        public static IObservable<Unit> ObserveExit(this Process proc)
        {
            proc.EnableRaisingEvents = true;
            return Observable.FromEventPattern(
                h => proc.Exited += h, 
                h => proc.Exited -= h)
                .Select(_ => Unit.Default);
        }

        /// <summary>
        /// this remembers only 1 prev data.
        /// </summary>
        public static IObservable<T> ShareDistinct<T>(this IObservable<T> self, Func<T, T, bool> comparer)
        {
            T last = default(T);
            return self
                .Publish().RefCount()
                .Where(i =>
                {
                    var pass = last == null ? true : !comparer(i, last);
                    last = i;
                    return pass;
                });
        }

        /// <summary>
        /// publish & refcount
        /// </summary>
        public static IObservable<T> Share<T>(IObservable<T> self)
        {
            return self.Publish().RefCount();
        }

        public static IObservable<R> Switch<T, R>(IEnumerable<T> source
            , IObservable<Unit> collectionChanged
            , Func<T, IObservable<R>> observableGetter
            )
        {
            Subject<IObservable<R>> subjItems = new Subject<IObservable<R>>();

            return Observable.Merge(
                collectionChanged.Select<Unit, object>(
                    iii => 
                    {
                        try
                        {
                            var obs = source.Select(observableGetter).ToObservable();
                            subjItems.OnNext(obs.SelectMany(i => i));
                        }
                        catch (Exception e)
                        {
                            Console.WriteLine(e);
                        }

                        return null;
                    }
                )
                .OfType<R>()
                ,
                subjItems.Switch()
                );
        }

        /// <summary>
        /// invokes act only once irregardless subscription counts.
        /// act is allowed to be null.
        /// </summary>
        public static IObservable<T> DoOnce<T>(this IObservable<T> self, Action<T> act, Action<Exception> onErr)
        {
            bool first = true;
            return self.Select(it =>
            {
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
                    onErr?.Invoke(e);
                }
                return it;
            });
        }

        /// <summary>
        /// ob completes when ct is cancelled.
        /// </summary>
        public static IObservable<T> TakeUntilCancelled<T>(IObservable<T> ob, CancellationToken ct)
        {
            return ob.TakeUntil(
                Observable.Create<Unit>(o =>
                (IDisposable)ct.Register(()=> 
                    { 
                        o.OnNext(Unit.Default);
                        o.OnCompleted();
                    }
                ))
            );
        }

        /// <summary>
        /// similar to CombineLatest but, onNext by 'left' does not affect the result when right has no value.
        /// (CombineLatest does not emit any at all when right has no value)
        /// </summary>
        public static IObservable<R> CombineLatestRight<TL, TR, R>(this IObservable<TL> left, IObservable<TR> right, Func<TL, TR, R> selector)
        {
            TR rcache = default(TR);
            var rstream = right
                .DoSafe(r => rcache = r, e => LoggerEx.Log(e))
                .Select(_ => new Wrap<R>(), e => LoggerEx.Log(e));
            return Observable.Merge(
                left
                    .Where(l => rcache != null && !rcache.Equals(default(TR)), e => LoggerEx.Log(e))
                    .Select(l => selector(l, rcache), e => LoggerEx.Log(e)),
                rstream
                    .Where(i => i.HasValue, e => LoggerEx.Log(e))
                    .Select(i => i.Value, e => LoggerEx.Log(e)));
        }

        /// <summary>
        /// onNext(result) occurs iff 'left.Last() != null' and 'right.OnPush is invoked'
        /// </summary>
        public static IObservable<R> CombineLatestLeft<TL, TR, R>(IObservable<TL> left, IObservable<TR> right, Func<TL, TR, R> selector)
            where TL : class
            where R : class
        {
            TL lcache = default(TL);
            var lob = left
                .DoSafe(l => lcache = l, e => LoggerEx.Log(e))
                .Select(_ => default(R));
            var rob = right
                .Where(_ => lcache != null, e => LoggerEx.Log(e))
                .Select(r => selector(lcache, r), e => LoggerEx.Log(e));

            return Observable.Merge(
                    lob,
                    rob
               ).Where(it=>it!=null,e=>LoggerEx.Log(e));
        }

        /// <summary>
        /// .finally  blocks onnext when time diff is large, so safer version should be provided.
        /// </summary>
        public static IObservable<T> FinallySafe<T>(this IObservable<T> source, Action act, Action<Exception> onErr)
        {
            return source.Finally(() =>
            {
                try
                {
                    act?.Invoke();
                }
                catch (Exception exc)
                {
                    onErr?.Invoke(exc);
                }
            });
        }

        /// <summary>
        /// (most likely) thread unsafe.
        /// </summary>
        public static Task<T> ToTask<T>(IObservable<T> source, CancellationToken ct)
        {
            var disp = new CompositeTrack();
            var compl = new TaskCompletionSource<T>();
            ct.Register(() =>
            {
                compl.TrySetCanceled();
                disp.Dispose(e => LoggerEx.Log(e));
            });

            disp.Add(source.Take(1).Subscribe(it => compl.TrySetResult(it), e => compl.TrySetException(e), () => compl.TrySetCanceled()));
            return compl.Task;
        }
    }
}
#endif
