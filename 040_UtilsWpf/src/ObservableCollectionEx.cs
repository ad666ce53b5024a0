/*
 * Exposes an ObservableCollection's CollectionChanged event as an observable of its event args,
 * attaching on subscribe and detaching when the subscription is disposed.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Reactive.Linq;

namespace UtilsWpf {
    public static class ObservableCollectionEx {
        public static IObservable<NotifyCollectionChangedEventArgs> ObserveCollectionChanged<T>(this ObservableCollection<T> self) {
            return Observable.FromEventPattern<NotifyCollectionChangedEventHandler, NotifyCollectionChangedEventArgs>(h => self.CollectionChanged += h, h => self.CollectionChanged -= h).Select(it => it.EventArgs);
        }
    }
}
