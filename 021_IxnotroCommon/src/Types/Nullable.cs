using System;
using System.Runtime.Serialization;
using System.Xml.Serialization;
// ReSharper disable once CheckNamespace

namespace Ixnotro.Common.Types
{
    /// <summary>
    /// Reference-type wrapper that tracks presence separately from the value, so a default of T can
    /// still count as set. Serialized by XML as element text and by data contract through Value.
    /// </summary>
    [Serializable]
    [DataContract]
    public class Nullable<T>
    {
        /// <summary>
        /// Only the constructor taking a value and the Value setter set this; nothing clears it
        /// once set.
        /// </summary>
        private bool _hasValue;
        private T _value;

        /// <summary>
        /// Initializes an instance of <see cref="T:Nullable"/>structure using the specified value.
        /// </summary>
        /// <param name="value">The value.</param>
        public Nullable(T value)
        {
            _value = value;
            _hasValue = true;
        }

        /// <summary>
        /// Initializes an instance of <see cref="T:Nullable`1" /> structure for null value.
        /// </summary>
        public Nullable()
        {
            _hasValue = false;
        }

        /// <summary>
        /// Gets or sets value of <see cref="T:Nullable`1" />.
        /// </summary>
        /// <value>The value.</value>
        /// <exception cref="System.InvalidOperationException">If you try to get the value, when it is empty (<see cref="HasValue"/> is false).</exception>
        [XmlText]
        [DataMember]
        public T Value
        {
            get
            {
                // Reading an empty instance throws, which also means a data-contract serializer
                // reading Value would throw on an empty instance.
                if (!HasValue)
                {
                    throw new InvalidOperationException();
                }
                return _value;
            }
            set
            {
                _value = value;
                // Assigning any value, including null or default(T), marks the instance as holding
                // a value.
                _hasValue = true;
            }
        }

        /// <summary>
        /// Gets a value indicating whether the current <see cref="T:Nullable" /> object has a valid value of its underlying type.
        /// </summary>
        [XmlIgnore]
        public bool HasValue
        {
            get { return _hasValue; }
        }

        /// <summary>
        /// Gets the value of the current <see cref="T:Nullable" /> object if it has been assigned a valid underlying value.
        /// </summary>
        /// <returns></returns>
        public T GetValueOrDefault()
        {
            // Returns default(T) when empty, since _value is never assigned in that case.
            return _value;
        }

        /// <summary>
        /// Gets the value of the current <see cref="T:Nullable" /> object if it has been assigned a valid underlying value. Otherwise returns <paramref name="iDefaultValue"/>.
        /// </summary>
        /// <param name="iDefaultValue">Default value.</param>
        /// <returns></returns>
        public T GetValueOrDefault(T iDefaultValue)
        {
            if (!HasValue)
            {
                return iDefaultValue;
            }
            return _value;
        }

        /// <summary>
        /// Return _value if <see cref="P:Ixnotro.Common.Types.Nullable`1.HasValue"/> is true; otherwise throw an <see cref="System.InvalidOperationException"/>.
        /// </summary>
        /// <param name="i_value"></param>
        /// <returns></returns>
        /// <exception cref="InvalidOperationException">If HasValue is false.</exception>
        public static explicit operator T(Nullable<T> i_value)
        {
            // A null reference passed here throws NullReferenceException, and an empty instance
            // throws InvalidOperationException.
            return i_value.Value;
        }

        /// <summary>
        /// Make new Nullable object with value of <typeparamref name="T"/>.
        /// </summary>
        /// <param name="i_value"></param>
        /// <returns></returns>
        public static implicit operator Nullable<T>(T i_value)
        {
            // Every conversion from T allocates a new instance with HasValue true, even when the
            // value is null.
            return new Nullable<T>(i_value);
        }

        /// <summary>
        /// Compares two Nullable objects.
        /// </summary>
        /// <param name="iOther"></param>
        /// <returns></returns>
        public override bool Equals(object iOther)
        {
            // An empty instance equals only null. Comparison is against the raw T, not another
            // wrapper: two wrappers holding 5 are not equal unless T.Equals accepts a wrapper.
            if (!HasValue)
            {
                return iOther == null;
            }
            if (iOther == null)
            {
                return false;
            }
            // Throws NullReferenceException when the instance holds a null value.
            return _value.Equals(iOther);
        }

        /// <summary>
        /// Serves as a hash function for a <see cref="T:Nullable"/> object.
        /// </summary>
        /// <returns>
        /// A hash code for the current object.
        /// </returns>
        public override int GetHashCode()
        {
            // Empty instances hash to 0, and so does a held value whose own hash is 0.
            return !HasValue ? 0 : _value.GetHashCode();
        }

        /// <summary>
        /// Returns the text representation of the value of the current <see cref="T:Nullable`1" /> structure.
        /// </summary>
        /// <returns>
        /// The text representation of the <see cref="P:Nullable`1.Value" /> property if the <see cref="P:Nullable`1.HasValue" /> property is true, or an empty string if the <see cref="P:Nullable`1.HasValue" /> property is false.
        /// </returns>
        public override string ToString()
        {
            // An empty instance and one holding an empty string both print as an empty string.
            return !HasValue ? "" : _value.ToString();
        }
    }
}
