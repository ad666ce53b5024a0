using System;
using System.Collections.Generic;
using System.Reactive.Concurrency;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;

namespace UtilsCommon
{
    public static class CallEx
    {
        /// <summary>
        /// Value stored under key, or default(V) when the key is missing.
        /// </summary>
        public static V Get<K, V>(this IReadOnlyDictionary<K, V> self, K key) => self.Get(key, default);

        /// <summary>
        /// Runs act; an exception from it goes to onErr instead of the caller.
        /// </summary>
        public static void DoSafe<T>(this T self, Action act, Action<Exception> onErr) => SchedulerEx.Safe(act, onErr)();

        /// <summary>
        /// Extension form of ObservableExt.ContinueAsync: the getter first runs on ctx after one interval,
        /// then every interval.
        /// </summary>
        public static IObservable<T> ContinueAsync<T>(this IScheduler ctx, TimeSpan interval, Func<Task<T>> getter, [CallerFilePath] string caller = "", [CallerLineNumber] int ln = 0)
            => ObservableExt.ContinueAsync(ctx, interval, interval, getter, caller, ln);

        /// <summary>
        /// Splits the sequence into lists of count items; the last one may be shorter.
        /// </summary>
        public static IEnumerable<IList<T>> Buffer<T>(this IEnumerable<T> self, int count)
        {
            var buf = new List<T>(count);
            foreach (var item in self)
            {
                buf.Add(item);
                if (buf.Count < count) continue;
                yield return buf;
                buf = new List<T>(count);
            }
            if (buf.Count != 0) yield return buf;
        }
    }
}
