using System;
using System.Collections.Generic;
using System.Linq;

namespace PanelDevices.ViewModels
{
    internal static class CollectionEx
    {
        /// <summary>
        /// Removes every item that matches, one Remove call each, so a bound list sees each
        /// removal.
        /// </summary>
        public static void Remove<T>(this ICollection<T> self, Func<T, bool> predicate)
        {
            foreach (var item in self.Where(predicate).ToArray())
                self.Remove(item);
        }
    }
}
