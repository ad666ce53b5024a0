/*
 * Data-contract origin kinds; Vehicle 1, Pedestrian 2 and Face 4 are distinct bits, with Unknown
 * at 0 as the default.
 */
using System;
using System.Runtime.Serialization;

namespace Ixnotro.Common.Models
{
    /// <summary>
    /// Vms origins
    /// </summary>
    [Serializable]
    [DataContract]
    public enum OriginsModels
    {
        [EnumMember]
        Unknown = 0,
        [EnumMember]
        Vehicle = 1,
        [EnumMember]
        Pedestrian = 2,
        [EnumMember]
        Face = 4
    }
}
