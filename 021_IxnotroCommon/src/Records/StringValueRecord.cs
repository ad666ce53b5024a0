/*
 * Immutable pair of a name and a value, fixed at construction.
 */
namespace Ixnotro.Common.Records
{
    public class StringValueRecord<T>
    {
        public T Value {get;}
        public string Name { get;}

        public StringValueRecord(string name, T value)
        {
            Name = name;
            Value = value;
        }
    }
}
