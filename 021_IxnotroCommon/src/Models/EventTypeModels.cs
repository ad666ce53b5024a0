/*
 * Fixes the event kinds as a data-contract enum with explicit numbers, so each member's integer
 * value stays the same whatever the declaration order. The numbers run 1, then 3 to 18, then 21 to
 * 67; 2, 19 and 20 belong to no member, so casting them yields an unnamed value.
 */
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
        [EnumMember]
        TripwireCrossed = 1,
        /// <summary>
        /// RegionJoin and RegionLeave take 3 and 4, leaving 2 unassigned.
        /// </summary>
        [EnumMember]
        RegionJoin = 3,
        [EnumMember]
        RegionLeave = 4,
        /// <summary>
        /// The start and end events of one condition sit on consecutive numbers, start first: 5 and
        /// 6 here, then CrowdOn and CrowdOff at 9 and 10, and MotionOn and MotionOff at 16 and 17.
        /// </summary>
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
        /// <summary>
        /// Numbering resumes at 21 after SceneReset at 18.
        /// </summary>
        [EnumMember]
        Speed = 21,
        [EnumMember]
        Statistics = 22,
        [EnumMember]
        Enter = 23,
        [EnumMember]
        Leave = 24,
        [EnumMember]
        Line1 = 25,
        [EnumMember]
        Line2 = 26,
        [EnumMember]
        Face1 = 27,
        [EnumMember]
        Face2 = 28,
        [EnumMember]
        FaceDetected = 29,
        [EnumMember]
        FaceRecognized = 30,
        /// <summary>
        /// Detected and gone events pair the same way: HumanDetected and HumanGone are 31 and 32,
        /// CarDetected and CarGone are 33 and 34.
        /// </summary>
        [EnumMember]
        HumanDetected = 31,
        [EnumMember]
        HumanGone = 32,
        [EnumMember]
        CarDetected = 33,
        [EnumMember]
        CarGone = 34,
        /// <summary>
        /// MotionStarted 35 and MotionStopped 36 form a separate pair from MotionOn and MotionOff
        /// at 16 and 17.
        /// </summary>
        [EnumMember]
        MotionStarted = 35,
        [EnumMember]
        MotionStopped = 36,
        /// <summary>
        /// Each in-region condition from here to 42 is followed by its EventEnd member one number
        /// higher.
        /// </summary>
        [EnumMember]
        MotionInRegion = 37,
        [EnumMember]
        MotionInRegionEventEnd = 38,
        [EnumMember]
        CrowdingInRegion = 39,
        [EnumMember]
        CrowdingInRegionEventEnd = 40,
        [EnumMember]
        TotalBorderedByre = 41,
        [EnumMember]
        TotalBorderedByreEnd = 42,
        [EnumMember]
        InterectionWithBorder = 43,
        [EnumMember]
        ObjectAbandoned = 44,
        [EnumMember]
        ObjectRemoved = 45,
        [EnumMember]
        ObjectActive = 46,
        [EnumMember]
        SpeedViolation = 47,
        /// <summary>
        /// Distinct from SceneReset 18 and Reset 49.
        /// </summary>
        [EnumMember]
        EtInternalSceneReset = 48,
        [EnumMember]
        Reset = 49,
        [EnumMember]
        Delete = 50,
        [EnumMember]
        SetEvent = 51,
        [EnumMember]
        Recording = 52,
        [EnumMember]
        RecordingFaceCriteriaMeet = 53,
        [EnumMember]
        RecordSaved = 54,
        [EnumMember]
        Alarm = 55,
        [EnumMember]
        NonConnect = 56,
        [EnumMember]
        UpStreamRestart = 57,
        [EnumMember]
        FFRestart = 58,
        [EnumMember]
        StabilityRestart = 59,
        [EnumMember]
        TrimFailed = 60,
        [EnumMember]
        Assembled = 61,
        [EnumMember]
        AssemblingSection = 62,
        [EnumMember]
        Posture = 63,
        [EnumMember]
        Detect3D = 64,
        [EnumMember]
        AGLASSpeedMark = 65,
        [EnumMember]
        AGLASSpeedManoeuvre = 66,
        [EnumMember]
        AGLASDepthEvent = 67
    }
}
