/*
 * Names a preset and records its type and whether it supports AI. The empty constructor serves
 * serializers.
 */
using System;
using System.Runtime.Serialization;

namespace Ixnotro.Common.Models
{
    [DataContract]
    [Serializable]
    public class PresetModel
    {
        /// <summary>
        /// These two constants are plain compile-time strings; nothing in this class ties them to
        /// Name or PresetType.
        /// </summary>
        public const string TopCameraPreset = "TopCameraPreset";
        public const string DefaultPreset = "DefaultPreset";

        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public PresetTypes PresetType { get; set; }

        [DataMember]
        public bool SupportsAi { get; set; }

        public PresetModel() { }
        public PresetModel(string name, PresetTypes ptype, bool supportsAi)
        {
            SupportsAi = supportsAi;
            PresetType = ptype;
            Name = name;
        }
    }
}
