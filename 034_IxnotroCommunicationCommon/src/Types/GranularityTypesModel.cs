/*
 * Granularity values marked for data-contract serialization, ordered Minute through Month with
 * Unknown last; each member carries its own EnumMember attribute.
 */
using System;
using System.Runtime.Serialization;

namespace Ixnotro.Communication.Common.Types
{
    [Serializable, DataContract]
    public enum GranularityTypesModel
    {
        [EnumMember]
        Minute, 
        [EnumMember]
        Hour, 
        [EnumMember]
        Day, 
        [EnumMember]
        Week, 
        [EnumMember]
        Month,
        [EnumMember]
        Unknown
    }
}
