using System;
using System.Runtime.Serialization;

namespace Ixnotro.Common.Models
{
    /// <summary>
    /// Vms event type
    /// </summary>
    [Serializable]
    [DataContract]
    public enum EventTypeModels
    {
        /// <summary>
        /// Numbers have gaps (no 2, 19, 20) and are persisted, so do not renumber.
        /// </summary>
        [EnumMember]
        TripwireCrossed = 1,
        [EnumMember]
        RegionJoin = 3,
        [EnumMember]
        RegionLeave = 4,
        [EnumMember]
        MotionInRegionOn = 5,
        [EnumMember]
        MotionInRegionOff = 6,
        [EnumMember]
        Running = 7,
        [EnumMember]
        Loitering = 8,
        [EnumMember]
        CrowdOn = 9,
        [EnumMember]
        CrowdOff = 10,
        [EnumMember]
        Tailgating = 11,
        [EnumMember]
        AbandonedObject = 12,
        [EnumMember]
        ObjectAppear = 13,
        [EnumMember]
        ObjectDisappear = 14,
        [EnumMember]
        Sabotage = 15,
        [EnumMember]
        MotionOn = 16,
        [EnumMember]
        MotionOff = 17,
        [EnumMember]
        SceneReset = 18,
        [EnumMember]
        Speed = 21
    }
}
