using System.Collections.Generic;

namespace UtilsCommon
{
    public static class CollectionEx
    {
        /// <summary>
        /// Adds the items one by one in order; for a dictionary a repeated key throws as Add does.
        /// </summary>
        public static void AddRange<T>(this ICollection<T> self, IEnumerable<T> items)
        {
            foreach (var item in items)
                self.Add(item);
        }
    }
}
