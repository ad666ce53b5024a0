/*
 * Keeps an in-memory index of cached message files, sorted ascending by a long time prefix packed
 * from each file, with the file name (without extension) as the value. Init rebuilds the index
 * from a file list, and InsertMessage and RemoveCache keep it in step afterwards.
 * PrepareCacheCleaning picks the entries older than a given prefix, and GetCachedNames lists the
 * names newest first.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Loggers;
using UtilsCommon;

namespace Ixnotro.Communication.Core.Messages.Cache
{
    public class MemoryStorageCache : IMemoryCache
    {
        /// <summary>
        /// PrepareCacheCleaning's TakeWhile depends on the ascending key order.
        /// </summary>
        private SortedDictionary<long, string> _cache = new SortedDictionary<long, string>();

        public void Init(IEnumerable<string> files)
        {
            try
            {
                _cache.Clear();
                files.ForEach(f =>
                {
                    var fileInfo = new FileInfo(f);
                    var pref = TimePreffixFormat.PackDateStringToLong(fileInfo);
                    var name = Path.GetFileNameWithoutExtension(fileInfo.Name);
                    // The indexer overwrites, so when two files pack to the same prefix, the later
                    // one in the list wins.
                    _cache[pref] = name;
                }, e => e.Log());

            }
            catch (Exception e)
            {
                e.Log();
            }
        }

        public PrefixMessage[] PrepareCacheCleaning(long prefNow)
        {
            PrefixMessage[] ret = null;
            try
            {
                // The keys are ascending, so TakeWhile stops at the first key not below prefNow
                // and yields every older entry. Nothing is removed here, and a failure returns
                // null.
                ret = _cache.TakeWhile(i => i.Key < prefNow).Select(i => new PrefixMessage(i.Key, i.Value)).ToArray();
            }
            catch (Exception e)
            {
                e.Log();
            }

            return ret;
        }

        public void InsertMessage(string name, long pref)
        {
            try
            {
                $"Add to in mem cache pref:{pref} name:{name}".LogDebug1();
                // Add throws on an existing prefix, which is caught and logged, so the earlier
                // name stays.
                _cache.Add(pref, name);
            }
            catch (Exception e)
            {
                e.LogDebug1();
            }
        }

        public void RemoveCache(long pref)
        {
            try
            {
                if (!_cache.Remove(pref))
                    $"Cache for {pref} was not found".LogDebug1();
            }
            catch (Exception e)
            {
                e.LogDebug1();
            }
        }

        public string[] GetCachedNames()
        {
            // For keys 1, 3 and 2, this yields the names for 3, 2 and 1.
            return _cache.OrderByDescending(i => i.Key).Select(i => i.Value).ToArray();
        }
    }
}
