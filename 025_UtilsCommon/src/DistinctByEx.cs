using System;
using System.Collections.Generic;

namespace UtilsCommon
{
    public static class DistinctByEx
    {
        /// <summary>
        /// Items in their order, keeping only the first one of each key.
        /// </summary>
        public static IEnumerable<T> DistinctBy<T, K>(this IEnumerable<T> self, Func<T, K> key)
        {
            var seen = new HashSet<K>();
            foreach (var item in self)
                if (seen.Add(key(item)))
                    yield return item;
        }
    }
}
