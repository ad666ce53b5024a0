/*
 * Countable, enumerable collection of Message with Add, removal by instance or predicate, and a
 * two-int RemoveRange.
 */
using System;
using System.Collections.Generic;
using System.Reactive.Subjects;

namespace Ixnotro.Communication.Messages
{
    public interface IQueue : IEnumerable<Message>
    {
        int Count { get; }
        void Add(Message msg);
        void RemoveRange(int v, int dif);
        bool Remove(Message msg);
        int Remove(Func<Message, bool> comparer);
    }
}
