using System;
using System.Collections.Generic;
using Loggers;
using UtilsCommon;

namespace Ixnotro.Communication.Core.Messages
{
	class CommonQueue : IQueue
	{
		readonly List<Message> _items;
		public int Count => _items.Count;
		public CommonQueue()
		{
			_items = new List<Message>();
		}
		public void Add(Message item)
		{
			_items.Add(item);
		}

		/// <summary>
		/// Removal goes item by item through Remove, which drops the first equal entry, so
		/// duplicates elsewhere may be removed instead; a failure is logged.
		/// </summary>
		public void RemoveRange(int index, int count)
		{
			_items.GetRange(index, count)
				.ForEach(i => { Remove(i); }, e => e.Log());
		}

		public bool Remove(Message item)
		{
			return _items.Remove(item);
		}

		public IEnumerator<Message> GetEnumerator()
		{
			return _items.GetEnumerator();
		}

		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}
		/// <summary>
		/// Returns how many messages matched and were removed.
		/// </summary>
		public int Remove(Func<Message, bool> comparer)
		{
			return _items.RemoveAll(m => comparer(m));
		}
	}
}
