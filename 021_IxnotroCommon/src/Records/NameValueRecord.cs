/*
 * An immutable pairing of a name with a value of any type, both set once at construction.
 */
namespace Ixnotro.Common.Records
{
    public class NameValueRecord<T>
    {
        public T Value { get; }
        public string Name { get; }

        public NameValueRecord(string name, T value)
        {
            Name = name;
            Value = value;
        }
    }
}
