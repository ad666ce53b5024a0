/*
 * Declares a cache that records names with long values, is initialised from a file list, and
 * prepares and removes cached entries.
 */
using System.Collections.Generic;

namespace Ixnotro.Communication.Core.Messages.Cache
{
    public interface IMemoryCache
    {
        PrefixMessage[] PrepareCacheCleaning(long prefNow);

        void Init(IEnumerable<string> files);

        void InsertMessage(string name, long preff);

        void RemoveCache(long pref);

        string[] GetCachedNames();
    }
}
