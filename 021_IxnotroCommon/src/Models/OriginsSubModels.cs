/*
 * Vehicle subtype enum with one bit per member from 1 to 0x20; no member is 0, so the default
 * value is unnamed.
 */
using System;
using System.Runtime.Serialization;

namespace Ixnotro.Common.Models
{
    [Serializable]
    [DataContract]
    public enum OriginsSubModels
    {
        [EnumMember]
        Unknown = 1,
        [EnumMember]
        Car = 2,
        [EnumMember]
        Van = 4,
        [EnumMember]
        Truck = 8,
        [EnumMember]
        Bus = 0x10,
        [EnumMember]
        Bike = 0x20
    }
}
