using System;
using System.Runtime.Serialization;

namespace Ixnotro.Common.Models
{
    /// <summary>
    /// Video Context  type
    /// </summary>
    [Serializable]
    [DataContract(Name = "VideoContextType")]
    public enum VideoContextType
    {
        /// <summary>
        /// Hide is implicitly 1.
        /// </summary>
        [EnumMember]
        Show = 0,
        [EnumMember]
        Hide,
        /// <summary>
        /// No context yet: the channel has not been placed in any window.
        /// </summary>
        [EnumMember]
        None
    }
}
