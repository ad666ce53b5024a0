/*
 * Serializable snapshot of one channel's settings: identity, creation time, status flags, a raw
 * permission number, and nested playback and analytics settings for passing between processes.
 */
using System;
using Ixnotro.Common.Models;
using Ixnotro.Common.Types;

namespace Ixnotro.Core.Interfaces
{
    [Serializable]
    public class CoreChannelConfigModelIpc
    {
        public bool Configured { get; set; }
        public DateTime CreateTime { get; set; }
        public String Id { get; set; }
        public String Name { get; set; }
        public CameraTypes CameraTypes { get; set; }
        public bool Online { get; set; }
        public int Permissions { get; set; }
        public bool NoRestart { get; set; }
        /// <summary>
        /// Typed as the playback base class; the runtime subclass decides which source fields
        /// apply, and PlaybackConfigModelIpcExt converts it by that type.
        /// </summary>
        public PlaybackConfigModelIpc Playback { get; set; }
        public AnalyticsConfigModelIpc Analytics { get; set; }
    }
}
