using System;
using System.Runtime.Serialization;

namespace Ixnotro.Common.Models
{
    /// <summary>
    /// Rule's  type
    /// </summary>
    [Serializable]
    [DataContract]
    public enum RuleTypesModels
    {
        /// <summary>
        /// Keep the existing numbers unchanged.
        /// </summary>
        [EnumMember]
        Scene = 0,
        [EnumMember]
        Tripwire = 1,
        /// <summary>
        /// Closed region rule (AnalyticsModel.RuleRegions).
        /// </summary>
        [EnumMember]
        Zone = 2,
        [EnumMember]
        Queue = 3,
        [EnumMember]
        CashDesk = 4,
        [EnumMember]
        Speedwire = 5
    }
}
