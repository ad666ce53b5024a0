using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using UtilsDisposables;

namespace UtilsCommon
{
    /// <summary>
    /// Difference of a current list (left) against a wanted list (right): ToAdd holds right items
    /// with no left match, ToRemove left items with no right match, Common the matched pairs.
    /// </summary>
    public class UpdateRecord<L, R>
    {
        public UpdateRecord(List<R> toAdd, List<L> toRemove, List<Tuple<L, R>> common)
        {
            ToAdd = toAdd;
            ToRemove = toRemove;
            Common = common;
        }

        public List<R> ToAdd { get; }
        public List<L> ToRemove { get; }
        public List<Tuple<L, R>> Common { get; }
    }

    public static class EnumerableEx
    {
        /// <summary>
        /// Matches items by key. The lists are built at once, so the caller may change the left
        /// collection while walking the result.
        /// </summary>
        public static UpdateRecord<L, R> UpdateJoin<L, R, K>(this IEnumerable<L> left, IEnumerable<R> right, Func<L, K> lkey, Func<R, K> rkey)
            => Join(left, right, lkey, rkey, EqualityComparer<K>.Default);

        /// <summary>
        /// Like UpdateJoin, but keys match only when they are the same instance.
        /// </summary>
        public static UpdateRecord<L, R> UpdateJoinByRef<L, R, K>(this IEnumerable<L> left, IEnumerable<R> right, Func<L, K> lkey, Func<R, K> rkey)
            => Join(left, right, lkey, rkey, RefComparer<K>.Instance);

        private static UpdateRecord<L, R> Join<L, R, K>(IEnumerable<L> left, IEnumerable<R> right, Func<L, K> lkey, Func<R, K> rkey, IEqualityComparer<K> cmp)
        {
            var l = (left ?? Enumerable.Empty<L>()).ToList();
            var r = (right ?? Enumerable.Empty<R>()).ToList();
            var byL = l.ToLookup(lkey, cmp);
            var byR = r.ToLookup(rkey, cmp);
            return new UpdateRecord<L, R>(
                r.Where(i => !byL.Contains(rkey(i))).ToList(),
                l.Where(i => !byR.Contains(lkey(i))).ToList(),
                l.SelectMany(i => byR[lkey(i)].Select(j => Tuple.Create(i, j))).ToList());
        }

        private class RefComparer<K> : IEqualityComparer<K>
        {
            public static readonly RefComparer<K> Instance = new RefComparer<K>();
            public bool Equals(K x, K y) => ReferenceEquals(x, y);
            public int GetHashCode(K obj) => RuntimeHelpers.GetHashCode(obj);
        }

        /// <summary>
        /// Runs act for every item; an item whose act throws is reported to onErr and the rest still
        /// run.
        /// </summary>
        public static void ForEach<T>(this IEnumerable<T> source, Action<T> act, Action<Exception> onErr)
        {
            foreach (var item in source)
            {
                try { act(item); }
                catch (Exception e) { onErr?.Invoke(e); }
            }
        }

        /// <summary>
        /// Equal when both are null, or have the same length and cmp holds for each pair in order.
        /// </summary>
        public static bool ArrayEquals<T>(this IEnumerable<T> a, IEnumerable<T> b, Func<T, T, bool> cmp)
        {
            if (ReferenceEquals(a, b)) return true;
            if (a == null || b == null) return false;
            var x = a.ToArray();
            var y = b.ToArray();
            return x.Length == y.Length && x.Zip(y, cmp).All(i => i);
        }

        public static bool ArrayEquals<T>(this IEnumerable<T> a, IEnumerable<T> b) => a.ArrayEquals(b, (x, y) => Equals(x, y));

        /// <summary>
        /// Keeps the first item of each key, in source order; an item whose key throws is dropped and
        /// reported to onErr.
        /// </summary>
        public static IEnumerable<T> Distinct<T, K>(this IEnumerable<T> source, Func<T, K> key, Action<Exception> onErr)
            => source.Select(i => Tuple.Create(i, key(i)), onErr).GroupBy(t => t.Item2).Select(g => g.First().Item1);

        public static IEnumerable<T> StartWith<T>(this IEnumerable<T> source, params T[] values) => values.Concat(source);

        public static IEnumerable<T> EndWith<T>(this IEnumerable<T> source, params T[] values) => source.Concat(values);
    }
}
