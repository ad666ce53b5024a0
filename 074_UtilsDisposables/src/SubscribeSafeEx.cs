using System;

namespace UtilsDisposables;

public static class SubscribeSafeEx
{
    /// <summary>
    /// Same as SafeEx.Subscribe: the subscription goes into disp, an exception from onNext goes
    /// to onErr and the subscription stays alive.
    /// </summary>
    public static IDisposable SubscribeSafe<T>(this IObservable<T> source, Action<T> onNext, Action<Exception> onErr, IDisposableCollection disp)
        => source.Subscribe(onNext, onErr, disp);
}
