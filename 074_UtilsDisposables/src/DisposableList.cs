/*
 * Keeps an ordered list of disposables owned by a CompositeTrack. Removing or overwriting an entry
 * disposes it. Disposing the list disposes every entry, logging failures, and then empties it.
 */
using System;
using System.Collections.Generic;
using Loggers;

namespace UtilsDisposables;

public class DisposableList<T> : DisposableBase 
    where T : IDisposable
{
    private readonly CompositeTrack _disposables = new CompositeTrack();
    private readonly List<T> _values = new List<T>();
    public T this [int num]
    {
        get=>_values[num];
        set=> Insert(num, value);
    }

    public void Add(T value)
    {
        _values.Add(value);
        _disposables.Add(value);
    }
    
    /// <summary>
    /// An existing index is overwritten. When ind equals Count the value is appended, and a larger
    /// ind makes List.Insert throw before anything is tracked.
    /// </summary>
    public void Insert( int ind, T value)
    {
        if (_values.Count > ind)
        {
            T item = _values[ind];
            _disposables.Remove(item);
            _values.RemoveAt(ind);
        }

        _values.Insert(ind, value);
        _disposables.Add(value);
    }

    public void Remove(T val)
    {
        _disposables.Remove(val);
        _values.Remove(val);
    }

    protected override void Dispose(bool disposing)
    {
        if (!disposing)
            return;

        _disposables.Dispose(e => LoggerEx.Log(e));
        _values.Clear();
    }
}
