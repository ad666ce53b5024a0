/*
 * Converts preset data between VaPreset and a DataContract-serializable model that carries five
 * values: two names, a filename and two flags. The extension pair copies each field one-to-one in
 * both directions, so a round trip keeps all five values.
 */
using System;
using System.Runtime.Serialization;
using VAnalytics.CYVIVIA;

namespace Ixnotro.Core.Configs
{
    [DataContract]
    public class VaPresetModel
    {
        [DataMember]
        public string TranslatedName { get; set; }

        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public string Filename { get; set; }

        [DataMember]
        public bool External { get; set; }

        [DataMember]
        public bool Default { get; set; }

        public VaPresetModel()
        {
        }

        public VaPresetModel(string translatedName, string name, string filename, bool external, bool @default)
        {
            TranslatedName = translatedName;
            Name = name;
            Filename = filename; 
            External = external;
            this.Default = @default;
        }
    }

    public static class VaPresetModelEx
    {
        /// <summary>
        /// Internal, so only this assembly can convert presets.
        /// </summary>
        internal static VaPresetModel Convert(this VaPreset dev)
        {
            return new VaPresetModel(dev.TranslatedName, dev.Name, dev.Filename, dev.External, dev.Default);
        }

        internal static VaPreset Convert(this VaPresetModel dev)
        {
            return new VaPreset { Default = dev.Default, Name = dev.Name, TranslatedName = dev.TranslatedName, External = dev.External, Filename = dev.Filename };
        }
    }
}
