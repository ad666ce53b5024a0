/*
 * Stores an id-extracting delegate and a pairwise comparison delegate for items of type T. It also
 * creates an empty dictionary of item arrays keyed by channel config id.
 */
using System;
using System.Collections.Generic;
using Ixnotro.Common.Types;
using UtilsCommon;

namespace Ixnotro.Communication
{
    internal class DuplicatesRemover<T>
    {
        private readonly Func<T, string> _getId;
        private readonly Func<T, T, bool> _comparer;
        private Dictionary<Id<ICoreChannelConfigModel>, T[]> _hash = new Dictionary<Id<ICoreChannelConfigModel>, T[]>();

        public DuplicatesRemover(Func<T, string> getId, Func<T, T, bool> comparer)
        {
            _getId = getId;
            _comparer = comparer;
        }
    }
}
