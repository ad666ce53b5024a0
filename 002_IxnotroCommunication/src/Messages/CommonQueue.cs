/*
 * Memory-only counterpart of CachedQueue: the same queue operations over a plain list with nothing
 * persisted, so its contents go when the instance does.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Ixnotro.Communication.Messages.Cache;
using UtilsCommon;

namespace Ixnotro.Communication.Messages
{
    internal class CommonQueue : IQueue
    {
        private readonly List<Message> _items;

        public int Count => _items.Count;

        public CommonQueue()
        {
            _items = new List<Message>();
        }

        public void Add(Message item)
        {
            _items.Add(item);
        }

        public void RemoveRange(int index, int count)
        {
            // The copy from GetRange lets Remove edit _items while the copy is walked; an invalid
            // range throws before any removal.
            _items.GetRange(index, count).ForEach(i => Remove(i), e => { Loggers.Write.Log(e); });
        }

        public bool Remove(Message item)
        {
            var out0 = _items.Remove(item);
            return out0;
        }

        public IEnumerator<Message> GetEnumerator()
        {
            return _items.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public int Remove(Func<Message, bool> comparer)
        {
            // RemoveAll deletes every match in one pass and returns how many went, e.g. 3 when
            // three messages match.
            return _items.RemoveAll(m => comparer(m));
        }
    }
}
