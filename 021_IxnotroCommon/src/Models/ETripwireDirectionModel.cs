using System;
using System.Runtime.Serialization;

namespace Ixnotro.Common.Models
{
    /// <summary>
    /// Line direction from scene
    /// </summary>
    [Serializable]
    [DataContract(Name = "ETripwireDirectionModel")]
    public enum ETripwireDirectionModel
    {
        /// <summary>
        /// Values are bit flags; AllDirection combines both, equal to 3.
        /// </summary>
        [EnumMember]
        None = 0,

        /// <summary>
        /// Direction from left to right
        /// </summary>
        [EnumMember]
        FromLeft = 1,

        /// <summary>
        /// Direction from right to left
        /// </summary>
        [EnumMember]
        FromRight = 2,

        [EnumMember]
        AllDirection = FromLeft | FromRight
    }
}
