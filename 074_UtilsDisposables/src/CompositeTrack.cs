/*
 * Wraps an Rx CompositeDisposable in a DisposableBase and exposes it as an IDisposableCollection.
 * Items go straight into the inner composite, so Remove and Clear dispose what they take out.
 * Dispose(true) disposes everything still held and logs any failure.
 */
using System;
using System.Collections.Generic;
using System.Reactive.Disposables;
using Loggers;

namespace UtilsDisposables;

public class CompositeTrack : DisposableBase, IDisposableCollection
{
    private readonly CompositeDisposable _disp = new CompositeDisposable();

    public int Count => _disp.Count;

    public bool IsReadOnly => _disp.IsReadOnly;

    public void Remove<TValue>(TValue tmp) where TValue : IDisposable => _disp.Remove(tmp);

    public TValue AddNew<TValue>(TValue value) where TValue : IDisposable 
    { 
        _disp.Add(value);

        return value;
    }
    public void Clear() => _disp.Clear();
    public void Add (IDisposable item)
    {
        // Null items are skipped rather than handed to the inner composite.
        if (item is null)
            return;
       
        _disp.Add(item);
    }

    /// <summary>
    /// DisposablesEx.Add wraps the action in a disposable that runs it on disposal and drops its
    /// exceptions.
    /// </summary>
    public void Add(Action func)
    {
        if (func is null)
            return;
       
        _disp.Add(func);
    }

    public void Add(Action func, Action<Exception> onErr) => _disp.Add(func, onErr);
               

    public bool Contains(IDisposable item) => _disp.Contains(item);
   
    public void CopyTo(IDisposable[] array, int arrayIndex) => _disp.CopyTo(array, arrayIndex);

    /// <summary>
    /// A null item returns false without touching the composite.
    /// </summary>
    public bool Remove(IDisposable item) => item is not null && _disp.Remove(item);

    public IEnumerator<IDisposable> GetEnumerator() => _disp.GetEnumerator();

    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => _disp.GetEnumerator();

    protected override void Dispose(bool disposing)
    {
        if (!disposing)
            return;

        _disp.Dispose(e => LoggerEx.Log(e));
    }
}
