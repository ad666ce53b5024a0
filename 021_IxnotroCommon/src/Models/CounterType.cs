/*
 * Two serializable counter category enums; CounterTypeExt repeats each CounterType member with the
 * same number and adds vehicle subtypes 8 to 12. The values are not contiguous: AiPedestrian is 2
 * and AiVehicle is 3, while Common is 0 and FaceMale, FaceFemale and Unknown are the single bits
 * 0x100, 0x200 and 0x400.
 */
using System;
using System.Runtime.Serialization;

namespace Ixnotro.Common.Models
{
    [Serializable]
    [DataContract]
	public enum CounterType
	{
	    [EnumMember]
        Common = 0,
        [EnumMember]
        AiVehicle = 3,
        [EnumMember]
        AiPedestrian = 2,
        [EnumMember]
        FaceMale = 0x100,
        [EnumMember]
        FaceFemale = 0x200,
        [EnumMember]
        Unknown = 0x400
	}
    [Serializable]
    [DataContract]
    public enum CounterTypeExt
    {
        [EnumMember]
        Common = 0,
        [EnumMember]
        AiVehicle = 3,
        [EnumMember]
        AiPedestrian = 2,
        [EnumMember]
        FaceMale = 0x100,
        [EnumMember]
        FaceFemale = 0x200,
        [EnumMember]
        Unknown = 0x400,
        [EnumMember]
        AiVehicleCar = 8,
        [EnumMember]
        AiVehicleVan = 9,
        [EnumMember]
        AiVehicleTruck = 10,
        [EnumMember]
        AiVehicleBus = 11,
        [EnumMember]
        AiVehicleBike = 12
    }
}
