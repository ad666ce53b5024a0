/*
 * Declares an enumerable Message collection that supports adding, counting, and removal by range,
 * by item or by predicate.
 */
using System.Collections.Generic;

namespace Ixnotro.Communication.Core.Messages
{
    public interface IQueue : IEnumerable<Message>
    {
        int Count { get; }

        void Add(Message msg);

        void RemoveRange(int index, int count);

        bool Remove(Message msg);

        int Remove(System.Func<Message, bool> comparer);
    }
}
