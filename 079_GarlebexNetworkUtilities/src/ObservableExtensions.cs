/*
 * Rx helpers. AsArray turns a stream into periodic cumulative snapshots, IsTrue keeps only true
 * values, and Start runs a cancellable function once on a scheduler and emits its result. Start
 * ties the function's token to the subscription, so disposing the subscription cancels the token.
 */
using System;
using System.Collections.Concurrent;
using System.Diagnostics.Tracing;
using System.Linq;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading;
using UtilsDisposables;

namespace Garlebex.NetworkUtilities
{
    public static class ObservableExtensions
    {
        public static IObservable<TResult[]> AsArray<TResult>(this IObservable<TResult> observable, TimeSpan period)
        {
            return Observable.Create<TResult[]>(obs => SubscribeAsArray(obs, observable, period));
        }

        private static IDisposable SubscribeAsArray<TResult>(IObserver<TResult[]> observer, IObservable<TResult> source, TimeSpan period)
        {
            // The bag lives for the whole subscription and is never cleared, so each array holds
            // every item seen so far, not just the last period. A period with no items still
            // re-emits the current snapshot, and element order is not fixed.
            var bag = new ConcurrentBag<TResult>();
            return source.Buffer(period).Subscribe(values =>
            {
                foreach (var it in values)
                    bag.Add(it);
                observer.OnNext(bag.ToArray());
            }, observer.OnError, observer.OnCompleted);
        }

        public static IObservable<bool> IsTrue(this IObservable<bool> source)
        {
            return source.Where(value => value);
        }

        public static IObservable<TResult> Start<TResult>(Func<CancellationToken, TResult> function)
        {
            return Start(function, DefaultScheduler.Instance);
        }

        public static IObservable<TResult> Start<TResult>(Func<CancellationToken, TResult> function, IScheduler scheduler)
        {
            return Observable.Create<TResult>(observer =>
            {
                var disposable = new CancellationDisposable(); 

                var ct = disposable.Token;

                scheduler.Schedule(() =>
                {
                    try
                    {
                        // Skips the function when the subscription was disposed before the
                        // scheduler ran the work. Stopping the function while it runs depends on
                        // the function checking ct itself.
                        ct.ThrowIfCancellationRequested();

                        var result = function(ct);

                        observer.OnNext(result);
                        observer.OnCompleted();
                    }
                    catch (Exception exception)
                    {
                        observer.OnError(exception);
                    }
                });

                return disposable;
            });
        }
    }
}
