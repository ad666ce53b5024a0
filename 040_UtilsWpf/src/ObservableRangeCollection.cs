/*
 * An ObservableCollection<T> with bulk operations that skip per-item notifications. Each bulk
 * operation edits the protected Items list directly, then raises one Reset CollectionChanged and
 * pushes Rx signals. Three subjects carry those signals: one emits Unit after every bulk change,
 * one receives the batch given to AddCollection, and one receives the batch given to
 * RemoveCollection. Ordinary Add, Remove or indexer edits raise the normal events but feed no
 * subject. Subject subscribers run synchronously inside the bulk call, after the Reset event.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Reactive;
using System.Reactive.Subjects;

namespace UtilsWpf {
    public class ObservableRangeCollection<T> : ObservableCollection<T> {
        private readonly ISubject<ICollection<T>> _subjAdded;
        private readonly ISubject<ICollection<T>> _subjRemoved;
        private readonly ISubject<Unit> _subjChanged;

        public ObservableRangeCollection() {
            _subjAdded = new Subject<ICollection<T>>();
            _subjRemoved = new Subject<ICollection<T>>();
            _subjChanged = new Subject<Unit>();
        }

        public ObservableRangeCollection(IEnumerable<T> collection) : base(collection) {
            _subjAdded = new Subject<ICollection<T>>();
            _subjRemoved = new Subject<ICollection<T>>();
            _subjChanged = new Subject<Unit>();
        }

        public IObservable<ICollection<T>> ObserveRangeAdded {
            get { return _subjAdded; }
        }

        public IObservable<ICollection<T>> ObserveRangeRemoved {
            get { return _subjRemoved; }
        }

        public IObservable<Unit> ObserveCollectionChanged {
            get { return _subjChanged; }
        }

        public void NotifyCollectionChanged() {
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
            _subjChanged.OnNext(Unit.Default);
        }

        public void AddCollection(ICollection<T> collection) {
            if( collection == null ) throw new ArgumentNullException(nameof(collection));

            // Items is the inner list, so adding through it raises no per-item events and bypasses
            // the reentrancy check that the public mutators perform.
            foreach( var item in collection )
                Items.Add(item);

            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
            _subjChanged.OnNext(Unit.Default);
            // Subscribers receive the caller's own collection object, not a snapshot of it.
            _subjAdded.OnNext(collection);
        }

        public void RemoveCollection(ICollection<T> collection) {
            if( collection == null ) throw new ArgumentNullException(nameof(collection));

            // Each entry removes only its first occurrence and missing entries are skipped, yet
            // the whole input is still published as removed.
            foreach( var item in collection )
                Items.Remove(item);

            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
            _subjChanged.OnNext(Unit.Default);
            _subjRemoved.OnNext(collection);
        }

        public void Replace(T item) {
            ReplaceCollection(new[] { item });
        }

        /// <summary>
        /// Only the general change signal is pushed; neither the old items nor the new ones reach
        /// the added or removed subjects.
        /// </summary>
        public void ReplaceCollection(IEnumerable<T> collection) {
            if( collection == null ) throw new ArgumentNullException(nameof(collection));

            Items.Clear();
            foreach( var item in collection )
                Items.Add(item);

            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
            _subjChanged.OnNext(Unit.Default);
        }
    }
}
