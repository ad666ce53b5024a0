/*
 * Plain mutable classes hold a named preset module and its name/value pairs in the shape the XML
 * file uses, while the immutable model classes carry the same data for comparing configs.
 * PresetValueModel compares by Name and Value, so two separately built pairs with the same strings
 * count as equal.
 */
namespace VAnalytics.Config
{
    using System.Xml.Serialization;

    public class PresetValue
    {
        public string Name { get; set; }

        public string Value { get; set; }
    }

    public  class PresetMergeModule
    {
        public string Name { get; set; }

        public PresetValue[] Values { get; set; }
    }

    public class PresetValueModel
    {
        public string Name { get; }

        public string Value { get; }

        public PresetValueModel(string name, string value)
        {
            Name = name;
            Value = value;
        }

        public static bool operator ==(PresetValueModel m1, PresetValueModel m2) => Equals(m1, m2);

        public static bool operator !=(PresetValueModel m1, PresetValueModel m2) => !Equals(m1, m2);

        public override bool Equals(object obj) => obj is PresetValueModel && Equals(this, (PresetValueModel)obj);

        /// <summary>
        /// Equal pairs always concatenate to the same string, so their hashes agree; ("ab","c") and
        /// ("a","bc") also share a hash but stay unequal.
        /// </summary>
        public override int GetHashCode() => (Name + Value).GetHashCode();

        private static bool Equals(PresetValueModel m1, PresetValueModel m2)
        {
            // Same reference, including both null, is equal; a single null side is unequal, so the
            // operators never dereference null.
            if (ReferenceEquals(m1, m2))
            {
                return true;
            }

            if (ReferenceEquals(m1, null))
            {
                return false;
            }

            if (ReferenceEquals(m2, null))
            {
                return false;
            }

            return m1.Name == m2.Name && m1.Value == m2.Value;
        }
    }

    public class PresetMergeModuleModel
    {
        public string Name { get; }

        public PresetValueModel[] Values { get; }

        public PresetMergeModuleModel(string name, PresetValueModel[] values)
        {
            Name = name;
            Values = values;
        }
    }
}
