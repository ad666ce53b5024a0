using System;
using System.Collections.Generic;
using Loggers;

namespace UtilsDisposables;

/// <summary>
/// The Select/Subscribe of SafeEx under the Safe names callers use; without an onErr the
/// failures are logged.
/// </summary>
public static class SafeSelectEx
{
    public static IEnumerable<R> SafeSelect<T, R>(this IEnumerable<T> source, Func<T, R> action, Action<Exception> onErr = null)
        => source.Select(action, onErr ?? (e => LoggerEx.Log(e)));

    public static IObservable<R> SafeSelect<T, R>(this IObservable<T> source, Func<T, R> action, Action<Exception> onErr = null)
        => source.Select(action, onErr ?? (e => LoggerEx.Log(e)));

    public static IObservable<R> SafeSelect<T, R>(this IObservable<T> source, Func<T, int, R> action, Action<Exception> onErr = null)
        => source.Select(action, onErr ?? (e => LoggerEx.Log(e)));

    public static IDisposable SafeSubscribe<T>(this IObservable<T> source, Action<T> onNext, Action<Exception> onErr, IDisposableCollection disp)
        => source.Subscribe(onNext, onErr, disp);

    public static IDisposable SubscribeSafe<T>(this IObservable<T> source, Action<T> onNext, Action<Exception> onErr, IDisposableCollection disp)
        => source.Subscribe(onNext, onErr, disp);
}
