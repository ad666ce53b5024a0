/*
 * Keeps messages in a list in memory and mirrors each addition and removal into a MessageCache
 * store at one path, so a queue rebuilt with Restore starts from what was persisted. Add writes to
 * the list first and then to the cache, logging any cache failure while keeping the item. Every
 * removal goes through Remove(Message), which drops the item from both places.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Ixnotro.Communication.Messages.Cache;
using UtilsCommon;

namespace Ixnotro.Communication.Messages
{
    internal class CachedQueue : IQueue
    {
        private readonly string _path;
        private readonly List<Message> _items;
        
        public int Count => _items.Count;

        /// <summary>
        /// Protected, so outside subclasses, instances come from Restore; the array is copied into
        /// a new list.
        /// </summary>
        protected CachedQueue(string path, Message[] messages)
        {
            _path = path;
            _items = new List<Message>(messages);
        }

        public static CachedQueue Restore(string path)
        {
            var messages = MessageCache.Restore(path);
            return new CachedQueue(path, messages);
        }

        public void Add(Message item)
        {
            _items.Add(item);
            try
            {
                MessageCache.Serialize(_path, item);
            }
            catch (Exception e)
            {
                Loggers.Write.Log(e);
            }
        }

        public void RemoveRange(int index, int count)
        {
            // GetRange takes a copy first because Remove edits _items while the copy is walked. An
            // index or count outside the list throws before anything is removed. The second
            // delegate logs any exception it is given.
            _items.GetRange(index, count).ForEach(i => Remove(i), e => { Loggers.Write.Log(e); });
        }

        public bool Remove(Message item)
        {
            var out0 = _items.Remove(item);
            // The cache removal runs even when the item was not in the list; the returned flag
            // reflects only the list.
            MessageCache.Remove(_path, item);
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
            // FindAll builds a separate list, so removing matches does not disturb the search; the
            // count returned is the number matched.
            var matched = _items.FindAll(m => comparer(m));
            matched.ForEach(m => Remove(m));
            return matched.Count;
        }
    }
}
