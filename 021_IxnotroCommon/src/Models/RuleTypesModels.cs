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
        /// Value 2 is unused; keep the existing numbers unchanged.
        /// </summary>
        [EnumMember]
        Scene = 0,
        [EnumMember]
        Tripwire = 1,
        [EnumMember]
        Queue = 3,
        [EnumMember]
        CashDesk = 4,
        [EnumMember]
        Speedwire = 5
    }
}
