/*
 * Presets compare and hash by Name and Default alone, so presets that differ only in Filename,
 * TranslatedName or External are equal. Both operators and Equals(object) route through the
 * private static Equals.
 */
using System;

namespace VAnalytics.CYVIVIA
{
    public class VaPreset
    {
        public string TranslatedName { get; set; }
        public string Name { get; set; }
        public string Filename { get; set; }
        public bool External { get; set; }
        public bool Default { get; set; }

        public static bool operator ==(VaPreset m1, VaPreset m2)
        {
            return Equals(m1, m2);
        }

        public static bool operator !=(VaPreset m1, VaPreset m2)
        {
            return !Equals(m1, m2);
        }

        public override bool Equals(object obj)
        {
            return (obj is VaPreset) && Equals(this, (VaPreset)obj);
        }

        public override int GetHashCode()
        {
            // Hashes the same two fields that equality compares, so equal presets always hash
            // alike.
            return Tuple.Create(Name, Default).GetHashCode();
        }

        private static bool Equals(VaPreset m1, VaPreset m2)
        {
            // Two nulls are equal; exactly one null is unequal.
            if (ReferenceEquals(m1, m2)) return true;
            if (ReferenceEquals(m1, null)) return false;
            if (ReferenceEquals(m2, null)) return false;
            return m1.Name == m2.Name && m1.Default == m2.Default;
        }
    }
}
