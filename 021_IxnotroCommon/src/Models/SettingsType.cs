/*
 * Data-contract enum of settings sections, numbered 0 to 5 in declaration order and serialized
 * under the contract name SettingsType.
 */
using System;
using System.Runtime.Serialization;

namespace Ixnotro.Common.Models
{
    [Serializable]
    [DataContract(Name = "SettingsType")]
    public enum SettingsType
    {
        [EnumMember]
        Info = 0,
        [EnumMember]
        Calibration = 1,
        [EnumMember]
        Heatmap = 2,
        [EnumMember]
        AnalyticsProfiles = 3,
        [EnumMember]
        Recording = 4,
        [EnumMember]
        Events = 5
    }
}
