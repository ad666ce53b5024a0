using System;
using System.Collections.Generic;

namespace UtilsDisposables;

/// <summary>
/// A collection of disposables that is itself disposed as one; see CompositeTrack.
/// </summary>
public interface IDisposableCollection : ICollection<IDisposable>, IDisposable
{
    TValue AddNew<TValue>(TValue value) where TValue : IDisposable;

    void Remove<TValue>(TValue value) where TValue : IDisposable;

    void Add(Action func);

    void Add(Action func, Action<Exception> onErr);
}
