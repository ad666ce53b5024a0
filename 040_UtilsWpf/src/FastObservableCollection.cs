/*
 * A List<T> that implements the WPF change-notification interfaces but raises them only on demand.
 * Each mutating helper edits the underlying list directly and then fires one Reset
 * CollectionChanged, so bindings refresh once per batch rather than once per item. PropertyChanged
 * is declared but is not raised anywhere here. Inherited List<T> members that are not hidden
 * (Insert, RemoveAt, Clear, AddRange, the indexer setter) change the contents silently, so callers
 * must follow them with NotifyCollectionChanged.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;

namespace UtilsWpf {
    public class FastObservableCollection<T> : List<T>, INotifyCollectionChanged, INotifyPropertyChanged {
        public event NotifyCollectionChangedEventHandler? CollectionChanged;
        public event PropertyChangedEventHandler? PropertyChanged;

        public FastObservableCollection() {
        }

        public FastObservableCollection(T[] collection) : base(collection) {
        }

        /// <summary>
        /// Reset carries no items or indexes, so listeners must re-read the whole list.
        /// </summary>
        public void NotifyCollectionChanged() {
            CollectionChanged?.Invoke(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        public void ClearCollection() {
            Clear();
            NotifyCollectionChanged();
        }

        public void ReplaceCollection(ICollection<T> collection) {
            if( collection == null ) throw new ArgumentNullException(nameof(collection));

            Clear();
            AddRange(collection);

            NotifyCollectionChanged();
        }

        public void AddCollection(ICollection<T> collection) {
            if( collection == null ) throw new ArgumentNullException(nameof(collection));

            foreach( var item in collection )
                base.Add(item);

            NotifyCollectionChanged();
        }

        /// <summary>
        /// 'new' hides List&lt;T&gt;.Add only for callers holding this type; called through a
        /// List&lt;T&gt; or IList&lt;T&gt; reference, the base method runs and no event fires.
        /// </summary>
        public new void Add(T item) {
            base.Add(item);
            NotifyCollectionChanged();
        }

        public new void Remove(T item) {
            // A null item is ignored and raises no event. A non-null item that is not in the list
            // still raises Reset.
            if( item == null ) return;
            base.Remove(item);

            NotifyCollectionChanged();
        }

        public void RemoveCollection(ICollection<T> collection) {
            if( collection == null ) throw new ArgumentNullException(nameof(collection));

            // Each entry removes only the first matching occurrence, so an item listed twice
            // removes two occurrences.
            foreach( var item in collection )
                base.Remove(item);

            NotifyCollectionChanged();
        }

        /// <summary>
        /// Overload for any sequence. An argument whose static type is an ICollection&lt;T&gt;
        /// binds to the ICollection overload above, which has the same effect through AddRange.
        /// </summary>
        public void ReplaceCollection(IEnumerable<T> collection) {
            if( collection == null ) throw new ArgumentNullException(nameof(collection));

            Clear();

            foreach( var item in collection )
                base.Add(item);

            NotifyCollectionChanged();
        }
    }
}
