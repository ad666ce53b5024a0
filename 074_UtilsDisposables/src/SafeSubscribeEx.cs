using System;

namespace UtilsDisposables;

/// <summary>
/// The Subscribe of SafeEx under its Safe name: a throwing onNext goes to onErr and the
/// subscription, kept in disp, stays alive.
/// </summary>
public static class SafeSubscribeEx
{
    public static IDisposable SafeSubscribe<T>(this IObservable<T> source, Action<T> onNext, Action<Exception> onErr, IDisposableCollection disp)
        => source.Subscribe(onNext, onErr, disp);
}
