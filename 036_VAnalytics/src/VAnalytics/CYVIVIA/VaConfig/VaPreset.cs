/*
 * Plain preset record whose equality depends only on Name and Default, plus a read-only wrapper
 * model that pairs a preset with its display order from PresetDefines. Convert builds the wrapper,
 * and the wrapper's properties read through to the wrapped preset, so later changes to that preset
 * show through.
 */
using System;

namespace VAnalytics.CYVIVIA.VaConfig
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
            // Overload resolution picks the private Equals(VaPreset, VaPreset), so two null
            // operands compare equal.
            return Equals(m1, m2);
        }

        public static bool operator !=(VaPreset m1, VaPreset m2)
        {
            return !Equals(m1, m2);
        }

        public override bool Equals(object obj)
        {
            return obj is VaPreset preset && Equals(this, preset);
        }

        public override int GetHashCode()
        {
            // The hash uses the same two fields as equality. Default is mutable, so changing it
            // after a preset goes into a hashed collection leaves the entry under its old hash.
            return new Tuple<string, bool>(Name, Default).GetHashCode();
        }

        private static bool Equals(VaPreset m1, VaPreset m2)
        {
            if (ReferenceEquals(m1, m2)) return true;
            if (m1 is null) return false;
            if (m2 is null) return false;
            // TranslatedName, Filename and External play no part in equality.
            return m1.Name == m2.Name && m1.Default == m2.Default;
        }
    }

    public static class VaPresetModelEx
    {
        public static VaPresetModel Convert(this VaPreset pres)
        {
            if (pres is null) return null;
            // Names unknown to PresetDefines get order 99.
            return new VaPresetModel(pres, PresetDefines.GetOrder(pres.Name));
        }
    }

    public class VaPresetModel
    {
        public VaPreset Preset { get; }

        public string Name => Preset.Name;
        public bool Default => Preset.Default;
        public string Filename => Preset.Filename;
        public bool External => Preset.External;

        public int Order { get; }


        public VaPresetModel(VaPreset preset, int order)
        {
            Preset = preset;
            Order = order;
        }
    }
}
