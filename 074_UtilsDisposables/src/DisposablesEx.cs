/*
 * Extension helpers for IDisposable and the Rx CompositeDisposable. The Add and Create overloads
 * wrap actions with Disposable.Create, so each action runs when the composite is disposed and its
 * exceptions are caught. Dispose(onErr) disposes an object and passes any exception to onErr
 * instead of throwing.
 */
using Loggers;
using System;
using System.Reactive.Disposables;

namespace UtilsDisposables;

public static class DisposablesEx
{

    public static void Dispose(this IDisposable self, Action<Exception> onErr)
    {
        try
        {
            self.Dispose();
        }
        catch (Exception e)
        {
            onErr?.Invoke(e);
        }
    }
    public static void Add(this CompositeDisposable disp, Action act, Action<Exception> log)
    {
        disp.Add(Disposable.Create(() =>
        {
            try { act?.Invoke(); }
            catch (Exception e)
            { log?.Invoke(e); }
        }));
    }
    /// <summary>
    /// act is called without a null check, and every exception, including the one from a null act,
    /// is silently dropped.
    /// </summary>
    public static void Add(this CompositeDisposable disp, Action act)
    {
        disp.Add(Disposable.Create(() =>
        {
            try { act(); }
            catch { }
        }));
    }
    public static IDisposable Create(this CompositeDisposable soure, Action act)
    {
        var disp = Disposable.Create(() =>
        {
            try { act?.Invoke(); }
            catch { }
        });

        soure.Add(disp);
        return disp;
    }

    public static T AddNew<T>(this CompositeDisposable soure, T item) where T:IDisposable
    {
        if (item is not null)
          soure.Add(item);

        return item;
     }

    public static void AddRange(this CompositeDisposable soure, params IDisposable[] items)
    {
        if (items == null || items.Length==0)
            return;

        foreach (var item in items)
            soure.Add(item);

    }


    /// <summary>
    /// Returns its argument so calls can be chained; a null composite leaves it uncollected.
    /// </summary>
    public static IDisposable Collector(this IDisposable tocollect, CompositeDisposable disp)
    {
        disp?.Add(tocollect);
        return tocollect;
    }



}
