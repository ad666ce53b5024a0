/*
 * Serializable data-contract gender enum, with Unknown at 0 so an unset field reads as Unknown.
 */
using System;
using System.Runtime.Serialization;

namespace Ixnotro.Common.Models
{
    /// <summary>
    /// Gender models
    /// </summary>
    [Serializable]
    [DataContract]
    public enum GenderModels
    {
        [EnumMember]
        Unknown = 0,
        [EnumMember]
        Female = 1,
        [EnumMember]
        Male = 2
    }
}
