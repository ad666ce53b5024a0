/*
 * Pairs a preset with an enabled flag as a type that both data-contract and binary serializers can
 * carry.
 */
using System;
using System.Runtime.Serialization;

namespace Ixnotro.Common.Models
{
    [DataContract]
    [Serializable]
    public class AnalyticsInfoModel
    {
        public AnalyticsInfoModel()
        {
        }

        [DataMember]
        public PresetModel Preset { get; set; }

        [DataMember]
        public bool Enabled { get; set; }
    }
}
