/*
 * Immutable pairing of a Guid id with a value of any type; both are set once in the constructor.
 */
using System;

// ReSharper disable once CheckNamespace
namespace Ixnotro.Common.Records
{
    public class GuidValueRecord<T>
    {
        public Guid Id { get; }
        public T Value { get; }

        public GuidValueRecord(Guid id, T value)
        {
            Id = id;
            Value = value;
        }
    }
}
