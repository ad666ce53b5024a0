/*
 * Maps keys to disposable values and owns them through a CompositeTrack. Replacing or removing a
 * key disposes the old value. Disposing the dictionary disposes every stored value, logging
 * failures, and then clears the map.
 */
using System.Collections.Generic;
using Loggers;
using System;
using System.Linq;

namespace UtilsDisposables;

public class DisposableDictionary<TKey, TValue> : DisposableBase
    where TValue : IDisposable
{
    private readonly CompositeTrack _disposables = new CompositeTrack();
    private readonly Dictionary<TKey, TValue> _dictionary = new Dictionary<TKey, TValue>();
    /// <summary>
    /// Returns a copy, so callers may enumerate it while keys are added or removed.
    /// </summary>
    public IReadOnlyCollection<TKey> Keys => _dictionary.Keys.ToList();

    public TValue this[TKey key]
    {
        get => _dictionary[key];
        // The setter goes through Add, so it also disposes the value it replaces.
        set => Add(key, value);
    }

    public IReadOnlyDictionary<TKey, TValue> Container => _dictionary;

    public void Add(TKey key, TValue value)
    {
        if (_dictionary.TryGetValue(key, out var item))
        {
            _disposables.Remove(item);
            _dictionary.Remove(key);
        }
        _dictionary[key] = value;
        _disposables.Add(value);
    }

    /// <summary>
    /// Returns default(TValue), which is null for reference types, when the key is missing, instead
    /// of throwing.
    /// </summary>
    public TValue TryGetValue(TKey key)
    {
        _dictionary.TryGetValue(key, out var item);
        return item;
    }

    public void Remove(TKey key)
    {
        if (_dictionary.TryGetValue(key, out var item))
        {
            _disposables.Remove(item);
            _dictionary.Remove(key);
        }
    }

    public bool ContainsKey(TKey key)
    {
        return _dictionary.ContainsKey(key);
    }

    protected override void Dispose(bool disposing)
    {
        if (!disposing)
            return;

        _disposables.Dispose(e => LoggerEx.Log(e));
        _dictionary.Clear();
    }
}
