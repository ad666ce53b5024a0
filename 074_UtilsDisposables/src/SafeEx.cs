/*
 * Error-tolerant versions of Rx and LINQ operators: each user delegate runs inside try/catch, and
 * an exception goes to an error callback instead of ending the stream or the enumeration. Select
 * marks each result with a success flag, so failed items are dropped rather than emitted as
 * default values. Where treats a throwing predicate as false. Both return an empty sequence when
 * source is null. Switch rebuilds Rx Switch over a Subject, so inner and outer errors are reported
 * but never end the result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using Loggers;

namespace UtilsDisposables;

public static class SafeEx
{
    /// <summary>
    /// Lets the Where that follows drop failures even when default(P) would be a valid item.
    /// </summary>
    private class Wrapper<P>
    {
        public Wrapper(P value, bool isSuccess)
        {
            Value = value;
            IsSuccess = isSuccess;
        }

        public P Value { get; }
        public bool IsSuccess { get; }
    }

    public static IObservable<T> Switch<T>(this IObservable<IObservable<T>> self,  Action<Exception> onErr, 
        [System.Runtime.CompilerServices.CallerFilePath] string caller = "",
       [System.Runtime.CompilerServices.CallerLineNumber] int ln = 0)
    {
        // The outer source is subscribed here, when Switch is called, not when the result is
        // subscribed, so items the Subject receives before anyone subscribes are lost.
        var subj = new Subject<T>();
        IDisposable disp = null;
        var outerCompleted = false;
        // innerCompleted starts true so that an outer that completes without sending any inner
        // sequence completes the result at once.
        var innerCompleted = true;
        // When the outer stream fails or is unsubscribed, the current inner subscription is
        // disposed too; after the outer completes it runs on, as with Switch.
        var mainDisp = self.Finally(() =>
        {
            try { if (!outerCompleted) disp?.Dispose(); }
            catch (Exception e)
            {  LoggerEx.Log( e, $"caller: {caller}, line:{ln}");  }
        })
            .Subscribe(t =>
            {
                // Disposing the previous inner first leaves only the newest inner feeding subj.
                disp?.Dispose();
                // Inner and outer errors go to onErr and never reach subj, so the result never
                // errors; it completes once the outer and the last inner have completed.
                innerCompleted = false;
                // Example: the outer sends A then B. B replaces A, A's later items are dropped,
                // and subj completes only after both the outer and B have completed.
                disp = t.Subscribe(
                    rt => subj.OnNext(rt),
                    e => onErr(e),
                    () => { innerCompleted = true; if (outerCompleted) subj.OnCompleted(); });
            },
            e => onErr(e),
            () => { outerCompleted = true; if (innerCompleted) subj.OnCompleted(); }
            );

        // Disposing any subscription to the result tears down the outer and inner subscriptions
        // for all subscribers.
        return subj.Finally(() =>
        {
            try { mainDisp?.Dispose(); disp?.Dispose(); }
            catch (Exception e)
            {  LoggerEx.Log( e, $"caller: {caller}, line:{ln}");  }
        });
    }

    /// <summary>
    /// Guards onNext so a throwing handler reports to OnError without ending the subscription. The
    /// subscription is added to disp, and disp itself is returned, so disposing the returned value
    /// disposes the whole collection.
    /// </summary>
    public static IDisposable Subscribe<T>(this IObservable<T> source, Action< T> onNext, Action<Exception> OnError, IDisposableCollection disp)
    {
        disp.Add(source.Subscribe(it =>
        {
            try { onNext(it); }
            catch (Exception e)
            { OnError?.Invoke(e); }
        }, OnError, () => { }));
        return disp;
    }
    /// <summary>
    /// Works the same way, but also passes the handler the zero-based item index from Select's
    /// indexed overload.
    /// </summary>
    public static IDisposable Subscribe<T>(this IObservable<T> source, Action< T, int> onNext, Action<Exception> OnError, IDisposableCollection disp)
    {
        disp.Add(source.Select((i,c)=> new {value=i, counter =c }).Subscribe(it =>
        {
            try { onNext(it.value, it.counter); }
            catch (Exception e)
            { OnError?.Invoke(e); }
        }, OnError, () => { }));
        return disp;
    }

    /// <summary>
    /// Logs each item through LoggerEx.Log and adds the subscription to disp.
    /// </summary>
    public static void Subscribe<T> (this IObservable<T> source, object p, IDisposableCollection disp)
    {
        disp.Add(source.Subscribe(e => LoggerEx.Log(e), () => { }));
    }

    /// <summary>
    /// Example: action throws on the second of three items. OnError gets that exception, and the
    /// result emits only the first and third results.
    /// </summary>
    public static IObservable<R> Select<T, R>(this IObservable<T> source, Func<T, R> action, Action<Exception> OnError)
    {
        return source?.Select(it =>
        {
            try
            { return new Wrapper<R>(action(it), true); }
            catch (Exception e)
            {
                OnError?.Invoke(e);
                return new Wrapper<R>(default, false);
            }
        }).Where(it => it.IsSuccess)
        .Select(it => it.Value) ?? Observable.Empty<R>();
    
    }
    /// <summary>
    /// The index c counts every source item, including those whose action fails, so emitted results
    /// can skip index values.
    /// </summary>
    public static IObservable<R> Select<T, R>(this IObservable<T> source, Func<T, int, R> action, Action<Exception> OnError)
    {
        return source?.Select((it, c) =>
        {
            try
            { return new Wrapper<R>(action(it, c), true); }
            catch (Exception e)
            {
                OnError?.Invoke(e);
                return new Wrapper<R>(default, false);
            }
        }).Where(it => it.IsSuccess)
        .Select(it => it.Value) ?? Observable.Empty<R>();

    }

    /// <summary>
    /// Lazy like LINQ: action and OnError run during enumeration, and run again on each new
    /// enumeration.
    /// </summary>
    public static IEnumerable<R> Select<T, R>(this IEnumerable<T> source, Func<T, R> action, Action<Exception> OnError)
    {
        return source?.Select(it =>
        {
            try
            { return new Wrapper<R>(action(it), true); }
            catch (Exception e)
            {
                OnError?.Invoke(e);
                return new Wrapper<R>(default, false);
            }
        })
        .Where(it => it.IsSuccess)
        .Select(it => it.Value) ?? Enumerable.Empty<R>();

    }
    public static IEnumerable<R> Select<T, R>(this IEnumerable<T> source,  Func<T, int, R> action, Action<Exception> OnError)
    {
        return source?.Select((it,c) =>
        {
            try
            { return new Wrapper<R>(action(it,c), true); }
            catch (Exception e)
            {
                OnError?.Invoke(e);
                return new Wrapper<R>(default, false);
            }
        })
        .Where(it => it.IsSuccess)
        .Select(it => it.Value) ?? Enumerable.Empty<R>();

    }

    /// <summary>
    /// A throwing predicate counts as false, so the item is dropped and the stream goes on.
    /// </summary>
    public static IObservable<T> Where<T>(this IObservable<T> source, Func<T,bool> criteria, Action<Exception> OnError)
    {
        return source?.Where(it =>
        {
            try
            { return criteria(it); }
            catch (Exception e)
            {
                OnError?.Invoke(e);
                return false;
            }
        }) ?? Observable.Empty<T>();
    }
    public static IEnumerable<T> Where<T>(this IEnumerable<T> source, Func<T, bool> criteria, Action<Exception> OnError)
    {
        return source?.Where(it =>
        {
            try
            { return criteria(it); }
            catch (Exception e)
            {
                OnError?.Invoke(e);
                return false;
            }
        }) ?? Enumerable.Empty<T>();
    }

    /// <summary>
    /// DoSafe and Do below behave alike. Neither falls back to an empty sequence, so a null source
    /// gives null.
    /// </summary>
    public static IObservable<T> DoSafe<T >(this IObservable<T> source, Action<T> action, Action<Exception> OnError)
    {
        return source?.Do(it =>
        {
            try { action?.Invoke(it); }
            catch (Exception e) { OnError?.Invoke(e); }
          
        });
    }
    public static IObservable<T> Do<T>(this IObservable<T> source, Action<T> action, Action<Exception> OnError)
    {
        return source?.Do(it =>
        {
            try { action?.Invoke(it); }
            catch (Exception e) { OnError?.Invoke(e); }

        });
    }

    /// <summary>
    /// Runs action lazily during enumeration and yields each item unchanged, whether or not action
    /// threw.
    /// </summary>
    public static IEnumerable<T> Do<T>(this IEnumerable<T> source, Action<T> action, Action<Exception> OnError)
    {
        return source?.Select(it =>
        {
            try { action?.Invoke(it); }
            catch (Exception e) { OnError?.Invoke(e); }
            return it;
        });
    }
}
