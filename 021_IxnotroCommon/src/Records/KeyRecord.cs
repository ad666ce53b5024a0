/*
 * Immutable pair of an Id<TK> key and a value, fixed at construction.
 */
using UtilsCommon;

namespace Ixnotro.Common.Records
{
    public class KeyRecord<TK,T>
    {
        public Id<TK> Id { get; }
        public T Value { get; }

        public KeyRecord(Id<TK> id, T value)
        {
            Id = id;
            Value = value;
        }
    }
}
