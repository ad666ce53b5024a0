using System;
using System.Runtime.Serialization;
using System.Xml.Serialization;
using UtilsCommon;
using Ixnotro.Common.Configs;
using UtilsDisposables;
using System.Reactive.Disposables;
using System.Reactive.Linq;

namespace Ixnotro.Core.Configs
{
    /// <summary>
    /// Formats of recording files
    /// </summary>
    [Serializable]
    [DataContract(Name                                   = "ERecFileFormats")]
    public enum ERecFileFormats
    {
        /// <summary>Audo Video Interleave container format</summary>
        [EnumMember] avi,
        /// <summary>Part 14 standard container format</summary>
        [EnumMember] mp4
    }

    /// <summary>
    /// Recording statuses
    /// </summary>
    [Serializable]
    [DataContract(Name                                               = "ERecStatuses")]
    public enum ERecStatuses
    {
        /// <summary>Disable recording method</summary>
        [EnumMember] Disabled,
        /// <summary>Permanent recording</summary>
        [EnumMember] Permanent,
        /// <summary>Schedule recording</summary>
        [EnumMember] OnSchedule,
        /// <summary>Event recording with specified length</summary>
        [EnumMember] OnEventsSingle,
        /// <summary>Event recording with unspecified length</summary>
        [EnumMember] OnEventsLong
    }
}
