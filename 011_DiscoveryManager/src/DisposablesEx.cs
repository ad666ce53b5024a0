/*
 * Provides ownership containers and exception-tolerant Rx and LINQ helpers built on
 * System.Reactive's CompositeDisposable. DisposableList, DisposableDictionary and the generic
 * CompositeDisposable each pair a plain collection with a CompositeDisposable. Replacing, removing
 * or clearing items therefore disposes them, and disposing the container disposes everything it
 * still holds. SafeEx wraps Select, Where, Do and Subscribe so that an exception from a user
 * delegate goes to an error callback and that item is dropped instead of ending the sequence.
 * DisposableBase gives a run-once Dispose, and DisposeTracker offers DEBUG-only registration
 * helpers.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Linq;
namespace DiscoveryManager
{
    /// <summary>
    /// Keeps list order in _values while _disposables holds the same items for disposal; both must
    /// be changed together.
    /// </summary>
    public class DisposableList<T> : DisposableBase
        where T : IDisposable
    {
        private readonly CompositeDisposable _disposables = new CompositeDisposable();
        private readonly List<T> _values = new List<T>();

        public T this[int num]
        {
            get => _values[num];
            // Setting an index replaces the item there (see Insert), so it never shifts later
            // items.
            set => Insert(num, value);
        }
        public void Add(T value)
        {
            _values.Add(value);
            _disposables.Add(value);
        }
        /// <summary>
        /// Replaces rather than inserts when ind is below Count. CompositeDisposable.Remove
        /// disposes the old item. With Count 3, ind 1 disposes the item at 1 and puts value in its
        /// place, ind 3 appends, and ind 4 throws from List.Insert.
        /// </summary>
        public void Insert(int ind, T value)
        {
            if (_values.Count > ind)
            {
                var ii = _values[ind];
                _disposables.Remove(ii);
                _values.RemoveAt(ind);
            }
            _values.Insert(ind, value);
            _disposables.Add(value);
        }
        /// <summary>
        /// Removing disposes val if the composite holds it; an absent value leaves both collections
        /// unchanged.
        /// </summary>
        public void Remove(T val)
        {
            _disposables.Remove(val);
            _values.Remove(val);
        }
        protected override void Dispose(bool disposing)
        {
            // Nothing is done from the finalizer path; managed members are released only on an
            // explicit Dispose.
            if (!disposing) return;
            // free managed resources
            _disposables.Dispose(e => e.LogConsole());
            _values.Clear();
        }
    }
    public class DisposableDictionary<TKey, TValue> : DisposableBase
    where TValue : IDisposable
    {
        private readonly CompositeDisposable _disposables = new CompositeDisposable();
        private readonly Dictionary<TKey, TValue> _dictionary = new Dictionary<TKey, TValue>();

        /// <summary>
        /// A copied list, so callers may enumerate it while the dictionary changes.
        /// </summary>
        public IReadOnlyCollection<TKey> Keys => _dictionary.Keys.ToList();
        public TValue this[TKey key]
        {
            get => _dictionary[key];
            set => Add(key, value);
        }
        /// <summary>
        /// A live read-only view of the dictionary; unlike Keys, it is not a snapshot.
        /// </summary>
        public IReadOnlyDictionary<TKey, TValue> Container => _dictionary;
        /// <summary>
        /// An existing value under the same key is removed from the composite, which disposes it,
        /// before the new value takes the key.
        /// </summary>
        public void Add(TKey key, TValue value)
        {
            var ext = _dictionary.TryGetValue(key, out var cur);
            if (ext)
            {
                _disposables.Remove(cur);
                _dictionary.Remove(key);
            }
            _dictionary[key] = value;
            _disposables.Add(value);
        }
        /// <summary>
        /// Returns default, which is null for reference types, when the key is absent, instead of
        /// throwing like the indexer.
        /// </summary>
        public TValue TryGetValue(TKey key)
        {
            _dictionary.TryGetValue(key, out var value);
            return value;
        }
        /// <summary>
        /// Disposes and drops the value for key; an unknown key is ignored.
        /// </summary>
        public void Remove(TKey key)
        {
            if (_dictionary.TryGetValue(key, out var cur))
            {
                _disposables.Remove(cur);
                _dictionary.Remove(key);
            }
        }
        public bool ContainsKey(TKey key)
        {
            return _dictionary.ContainsKey(key);
        }
        protected override void Dispose(bool disposing)
        {
            if (!disposing) return;
            // free managed resources
            _disposables.Dispose(e => e.LogConsole());
            _dictionary.Clear();
        }
    }
    /// <summary>
    /// A collection of DisposableBase items that disposes each item on Remove, Clear or Dispose.
    /// </summary>
    public class CompositeDisposable<T> : ICollection<T>, ICancelable, IDisposable where T : DisposableBase
    {
        private readonly CompositeDisposable _disposables = new CompositeDisposable();
        private readonly List<T> _items = new List<T>();

        public int Count => _items.Count;
        public bool IsReadOnly => false;
        public bool IsDisposed => _disposables.IsDisposed;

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
            // CompositeDisposable.Clear disposes every item, and the composite stays usable for
            // later Add calls.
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
        /// <summary>
        /// The item is disposed even if it was never in _items; the return value reflects only the
        /// list removal.
        /// </summary>
        public bool Remove(T item)
        {
            _disposables.Remove(item);
            return _items.Remove(item);
        }

        public IEnumerator<T> GetEnumerator()
        {
            return _items.GetEnumerator();
        }
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return _items.GetEnumerator();
        }

        /// <summary>
        /// Exceptions from disposing items are logged rather than rethrown. After this, IsDisposed
        /// is true, and Rx disposes any item added to a disposed CompositeDisposable at once.
        /// </summary>
        public void Dispose()
        {
            _disposables.Dispose(e => e.LogConsole());
            _items.Clear();
        }
    }
    public static class SafeEx
    {
        /// <summary>
        /// Forwards values from the latest inner sequence only. Subscribes to self when called, not
        /// when the result is subscribed, and the plain Subject replays nothing, so earlier values
        /// are lost. Errors from outer or inner go to onErr and never reach subscribers.
        /// </summary>
        public static IObservable<T> Switch<T>(this IObservable<IObservable<T>> self, Action<Exception> onErr)
        {
            IDisposable mainDisp = null;
            IDisposable disp = null;
            var outerCompleted = false;
            // Starts true so that an outer sequence completing before any inner one arrives
            // completes the result at once.
            var innerCompleted = true;
            var subj = new System.Reactive.Subjects.Subject<T>();

            mainDisp = self
                .Finally(() =>
                {
                    try
                    {
                        // On error or disposal of the outer sequence, the current inner
                        // subscription is torn down as well. After normal completion it is left
                        // running so its remaining values still flow.
                        if (!outerCompleted) disp?.Dispose();
                    }
                    catch (Exception e)
                    {
                        e.LogConsole();
                    }
                })
                .Subscribe(t =>
                {
                    // Each new inner sequence replaces the previous subscription, which is
                    // disposed first.
                    disp?.Dispose();
                    innerCompleted = false;
                    disp = t.Subscribe(rt => subj.OnNext(rt), e => onErr(e), () =>
                    {
                        innerCompleted = true;
                        // The result completes only when both the outer sequence and the current
                        // inner one have finished.
                        if (outerCompleted) subj.OnCompleted();
                    });
                }, ee => onErr(ee), () =>
                {
                    outerCompleted = true;
                    if (innerCompleted) subj.OnCompleted();
                });
            // When a subscriber's sequence terminates or is disposed, both the outer and inner
            // subscriptions are released.
            return subj
                .Finally(() =>
                {
                    try
                    {
                        mainDisp?.Dispose();
                        disp?.Dispose();
                    }
                    catch (Exception e)
                    {
                        e.LogConsole();
                    }
                });
        }
        /// <summary>
        /// Wraps onNext so that a throwing handler reports to OnError and the subscription keeps
        /// receiving items; completion is ignored. The return value is disp itself, so disposing it
        /// disposes everything disp holds.
        /// </summary>
        public static IDisposable Subscribe<T>(this IObservable<T> source, Action<T> onNext, Action<Exception> OnError, CompositeDisposable disp)
        {
            disp.Add(source.Subscribe(it =>
            {
                try
                {
                    onNext(it);
                }
                catch (Exception e)
                {
                    OnError?.Invoke(e);
                }
            }, OnError, () => { }));
            return disp;
        }
        /// <summary>
        /// Same as the previous overload, but it passes each item's zero-based position as the
        /// second argument.
        /// </summary>
        public static IDisposable Subscribe<T>(this IObservable<T> source, Action<T, int> onNext, Action<Exception> OnError, CompositeDisposable disp)
        {
            disp.Add(source.Select((i, c) => new { value = i, counter = c }).Subscribe(it =>
            {
                try
                {
                    onNext(it.value, it.counter);
                }
                catch (Exception e)
                {
                    OnError?.Invoke(e);
                }
            }, OnError, () => { }));
            return disp;
        }

        /// <summary>
        /// A null source gives an empty sequence. An item whose projection throws is reported and
        /// skipped.
        /// </summary>
        public static IObservable<R> Select<T, R>(this IObservable<T> source, Func<T, R> action, Action<Exception> OnError)
        {
            return source?.Select(it =>
            {
                try
                {
                    // Wrapper marks success apart from the value, so a projection that returns
                    // default or null is still kept.
                    return new Wrapper<R>(action(it), true);
                }
                catch (Exception e)
                {
                    OnError?.Invoke(e);
                    return new Wrapper<R>(default, false);
                }
            }).Where(it => it.IsSuccess).Select(it => it.Value) ?? Observable.Empty<R>();
        }
        public static IObservable<R> Select<T, R>(this IObservable<T> source, Func<T, int, R> action, Action<Exception> OnError)
        {
            return source?.Select((it, c) =>
            {
                try
                {
                    return new Wrapper<R>(action(it, c), true);
                }
                catch (Exception e)
                {
                    OnError?.Invoke(e);
                    return new Wrapper<R>(default, false);
                }
            }).Where(it => it.IsSuccess).Select(it => it.Value) ?? Observable.Empty<R>();
        }

        /// <summary>
        /// Lazy like LINQ Select: errors are reported only while enumerating, and again on each
        /// enumeration.
        /// </summary>
        public static IEnumerable<R> Select<T, R>(this IEnumerable<T> source, Func<T, R> action, Action<Exception> OnError)
        {
            return source?.Select(it =>
            {
                try
                {
                    return new Wrapper<R>(action(it), true);
                }
                catch (Exception e)
                {
                    OnError?.Invoke(e);
                    return new Wrapper<R>(default, false);
                }
            }).Where(it => it.IsSuccess).Select(it => it.Value) ?? Enumerable.Empty<R>();
        }
        public static IEnumerable<R> Select<T, R>(this IEnumerable<T> source, Func<T, int, R> action, Action<Exception> OnError)
        {
            return source?.Select((it, c) =>
            {
                try
                {
                    return new Wrapper<R>(action(it, c), true);
                }
                catch (Exception e)
                {
                    OnError?.Invoke(e);
                    return new Wrapper<R>(default, false);
                }
            }).Where(it => it.IsSuccess).Select(it => it.Value) ?? Enumerable.Empty<R>();
        }
        /// <summary>
        /// Carries a projected value plus a flag telling real results from failed ones.
        /// </summary>
        class Wrapper<P>
        {
            public Wrapper(P value, bool isSuccess)
            {
                Value = value;
                IsSuccess = isSuccess;
            }

            public P Value { get; }
            public bool IsSuccess { get; }
        }

        /// <summary>
        /// A predicate that throws counts as false, so the item is filtered out after the error is
        /// reported.
        /// </summary>
        public static IObservable<T> Where<T>(this IObservable<T> source, Func<T, bool> criteria, Action<Exception> OnError)
        {
            return source?.Where(it =>
            {
                try
                {
                    return criteria(it);
                }
                catch (Exception e)
                {
                    OnError?.Invoke(e);
                    return false;
                }
            }) ?? Observable.Empty<T>();
        }
        public static IEnumerable<T> Where<T>(this IEnumerable<T> source, Func<T, bool> criteria, Action<Exception> OnError)
        {
            return source?.Where(it =>
            {
                try
                {
                    return criteria(it);
                }
                catch (Exception e)
                {
                    OnError?.Invoke(e);
                    return false;
                }
            }) ?? Enumerable.Empty<T>();
        }

        /// <summary>
        /// Unlike Select and Where, a null source returns null here. A null action makes each item
        /// pass through untouched.
        /// </summary>
        public static IObservable<T> DoSafe<T>(this IObservable<T> source, Action<T> action, Action<Exception> OnError)
        {
            return source?.Do(it =>
            {
                try
                {
                    action?.Invoke(it);
                }
                catch (Exception e)
                {
                    OnError?.Invoke(e);
                }
            });
        }
        public static IObservable<T> Do<T>(this IObservable<T> source, Action<T> action, Action<Exception> OnError)
        {
            return source?.Do(it =>
            {
                try
                {
                    action?.Invoke(it);
                }
                catch (Exception e)
                {
                    OnError?.Invoke(e);
                }
            });
        }
        /// <summary>
        /// Lazy: the action runs once per item per enumeration, and each item is yielded unchanged
        /// even if the action throws.
        /// </summary>
        public static IEnumerable<T> Do<T>(this IEnumerable<T> source, Action<T> action, Action<Exception> OnError)
        {
            return source?.Select(it =>
            {
                try
                {
                    action?.Invoke(it);
                }
                catch (Exception e)
                {
                    OnError?.Invoke(e);
                }
                return it;
            });
        }
    }

    public static class DisposablesEx
    {
        /// <summary>
        /// Exceptions from Dispose go to onErr; with a null onErr they are swallowed.
        /// </summary>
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
        /// <summary>
        /// Registers act to run when disp is disposed; Disposable.Create runs it at most once.
        /// </summary>
        public static void Add(this CompositeDisposable disp, Action act, Action<Exception> log)
        {
            disp.Add(Disposable.Create(() =>
            {
                try { act?.Invoke(); }
                catch (Exception e) { log?.Invoke(e); }
            }));
        }
        public static void Add(this CompositeDisposable disp, Action act)
        {
            // Any exception from act is swallowed without a trace.
            disp.Add(Disposable.Create(() => { try { act(); } catch { } }));
        }
        /// <summary>
        /// Returns the registered disposable so the caller can run act early. Disposable.Create
        /// runs it only once, so a later dispose of the composite will not run it again.
        /// </summary>
        public static IDisposable Create(this CompositeDisposable soure, Action act)
        {
            var ret = Disposable.Create(() => { try { act?.Invoke(); } catch { } });
            soure.Add(ret);
            return ret;
        }

        /// <summary>
        /// Skips null and returns item unchanged, which allows adding a resource inline where it is
        /// created.
        /// </summary>
        public static T AddNew<T>(this CompositeDisposable soure, T item)
            where T : IDisposable
        {
            if (item != null) soure.Add(item);
            return item;
        }
        public static void AddRange(this CompositeDisposable soure, params IDisposable[] items)
        {
            // A null or empty argument list is a no-op.
            if (items is null || items.Length == 0) return;
            foreach (var i in items)
                soure.Add(i);
        }
        /// <summary>
        /// Registers tocollect in disp when disp is not null and returns tocollect for chaining.
        /// </summary>
        public static IDisposable Collector(this IDisposable tocollect, CompositeDisposable disp)
        {
            disp?.Add(tocollect);
            return tocollect;
        }
    }
    /// <summary>
    /// Subclasses put their cleanup in Dispose(bool); public Dispose calls lead to it at most once
    /// with true.
    /// </summary>
    public abstract class DisposableBase : IDisposable
    {
        protected abstract void Dispose(bool disposing);
        protected string Info { get; }
        protected DisposableBase(string info = null)
        {
            Info = info;
        }
        protected bool IsDisposed { get; private set; }

        public void Dispose()
        {
            Clear();
        }
        public void Dispose(Action<Exception> onErr)
        {
            // With a handler, cleanup exceptions are caught and passed to it; without one, they
            // propagate.
            if (onErr != null)
            {
                try { Clear(); }
                catch (Exception e) { onErr(e); }
            }
            else Clear();
        }
        private void Clear()
        {
            // IsDisposed is set only after Dispose(true) returns, so if cleanup throws, a later
            // Dispose call runs it again.
            if (!IsDisposed)
            {
                GC.SuppressFinalize(this);
                Dispose(true);
                IsDisposed = true;
            }
            else DisposeTracker.LogDoubleDispose(this);
        }
        /// <summary>
        /// Runs only if SuppressFinalize was never reached, that is, if Dispose was never called.
        /// </summary>
        ~DisposableBase()
        {
            Dispose(false);
        }
        /// <summary>
        /// Calls to this method are removed by the compiler unless DEBUG is defined.
        /// </summary>
        [System.Diagnostics.Conditional("DEBUG")]
        public void ConditionalDebugVerifyIsDisposed()
        {
            VerifyIsDisposed();
        }
        public void VerifyIsDisposed()
        {
            // Appends the type name and Info to a fixed log file when the object is disposed. File
            // errors are swallowed.
            if (IsDisposed)
            {
                try
                {
                    System.IO.File.AppendAllLines(@"f:\DISPOSE.TXT", new string[] { "name = " + this.GetType().Name + "    info= = " + Info  });
                }
                catch { }

            }
        }
    }

    public static class DisposeTracker
    {
        /// <summary>
        /// Stack traces are cut to 2048 characters.
        /// </summary>
        const int MaxStackSize = 0x800;
        /// <summary>
        /// Keyed by GetHashCode, so two objects with equal hash codes share one entry and the later
        /// registration replaces the earlier one.
        /// </summary>
        static readonly ConcurrentDictionary<int, Tuple<string, string>> Map = new ConcurrentDictionary<int, Tuple<string, string>>();
        [System.Diagnostics.Conditional("DEBUG")]
        public static void Register(IDisposable o)
        {
            var s = Environment.StackTrace;
            Map[o.GetHashCode()] = new Tuple<string, string>(o.GetType().Name, s.Substring(0, Math.Min(MaxStackSize, s.Length)));
        }
        [System.Diagnostics.Conditional("DEBUG")]
        public static void UnRegister(IDisposable o)
        {
            Map.TryRemove(o.GetHashCode(), out var value);
        }
        [System.Diagnostics.Conditional("DEBUG")]
        public static void Verify(IDisposable o, string info)
        {
            // Writes the stored name and stack only if the object is still registered, that is, if
            // UnRegister was never called for it.
            Map.TryGetValue(o.GetHashCode(), out var val);
            if (val != null)
            {
                try
                {
                    System.IO.File.AppendAllLines(@"f:\DISPOSE.TXT", new string[] { "name = " + val.Item1 + "  dat: " + val.Item2 });
                }
                catch { }
            }
        }
        public static void LogDoubleDispose(IDisposable o)
        {
        }
    }

}
