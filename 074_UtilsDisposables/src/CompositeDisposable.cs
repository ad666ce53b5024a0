/*
 * Keeps a List of DisposableBase items next to a CompositeTrack that owns their disposal, so the
 * list serves enumeration, Contains and CopyTo while the track disposes. Add puts an item in both.
 * Remove and Clear take items out of both, and the Rx CompositeDisposable inside the track
 * disposes whatever it removes. Dispose disposes every tracked item, then empties the list and
 * sets IsDisposed.
 */
using Loggers;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;

namespace UtilsDisposables
{
    public  class CompositeDisposable<T> : ICollection<T>, ICancelable where T: DisposableBase
    {
        private readonly CompositeTrack _disposables = new CompositeTrack();
        private readonly List<T> _items = new List<T>();
        public int Count => _items.Count;

        public bool IsReadOnly => false;

        public bool IsDisposed { get; private set; }

        IEnumerator<T> IEnumerable<T>.GetEnumerator()
        {
            return _items.GetEnumerator();
        }

        public void Add(T item)
        {
            _items.Add(item);
            _disposables.Add(item);
        }

        public void Clear()
        {
            _disposables.Clear();
            _items.Clear();
        }

        public bool Contains(T item)
        {
            return _items.Contains(item);
        }

        public void CopyTo(T[] array, int arrayIndex)
        {
            _items.CopyTo(array, arrayIndex);
        }

        public bool Remove(T item)
        {
            _disposables.Remove(item);
            return _items.Remove(item);
        }

        public IEnumerator<T> GetEnumerator()
        { 
            return _items.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        { 
            return _items.GetEnumerator();
        }

        public void Dispose()
        {
            // Exceptions thrown by items while they are disposed go to the logger instead of
            // escaping Dispose.
            _disposables.Dispose(e => LoggerEx.Log(e));
            _items.Clear();
            IsDisposed = true;
        }
    }
}
