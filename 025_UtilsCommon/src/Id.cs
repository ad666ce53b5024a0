using System;
using System.Runtime.Serialization;

namespace UtilsCommon
{
    /// <summary>
    /// Typed string id: T only tags what the id belongs to. Two ids are equal when their Values are
    /// equal, so ids rebuilt from the same string work as dictionary keys.
    /// </summary>
    [Serializable]
    [DataContract]
    public class Id<T> : IEquatable<Id<T>>
    {
        [DataMember]
        public string Value { get; private set; }

        public Id(string value) => Value = value;

        public static Id<T> NewId(string value) => new Id<T>(value);

        public bool Equals(Id<T> other) => !ReferenceEquals(other, null) && Value == other.Value;

        public override bool Equals(object obj) => obj is Id<T> other && Equals(other);

        public override int GetHashCode() => Value?.GetHashCode() ?? 0;

        public override string ToString() => Value;

        public static bool operator ==(Id<T> a, Id<T> b) => ReferenceEquals(a, null) ? ReferenceEquals(b, null) : a.Equals(b);

        public static bool operator !=(Id<T> a, Id<T> b) => !(a == b);
    }
}
