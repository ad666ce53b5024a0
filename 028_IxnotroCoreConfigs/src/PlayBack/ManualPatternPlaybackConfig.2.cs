/*
 * Describes a manual playback source whose stream URI is built from separate host, port, path and
 * channel parts. The v2 class is the serialized form. The obsolete class keeps the same fields so
 * older stored records can still be read. The model wraps PatternData and passes the URI it
 * computes to the manual playback base.
 */
using System;
using System.Xml.Serialization;
using Ixnotro.Common.Types;
using static System.String;

namespace Ixnotro.Core.Configs.PlayBack
{
    public partial class ManualPatternPlaybackConfigv2: ManualPlaybackConfig
    {
        public string Prefix { get; set; }
        public string IpAddr { get; set; }
        public string Port { get; set; }
        public string Uri { get; set; }
        public string Width { get; set; }
        public string Height { get; set; }
        public string Channel { get; set; }

        public string CalcStreamUri() => $"{Prefix ?? "rtsp://"}{IpAddr}:{Port}/{Uri}/track{Channel}";
    }
    

    // depricated fot compatibility
    [Obsolete("Use ManualPatternPlaybackConfigv2", false)]
    public partial class ManualPatternPlaybackConfig : ManualPlaybackConfig
    {
        public string Prefix  { get; set; }
        public string IpAddr  { get; set; }
        public string Port    { get; set; }
        public string Uri     { get; set; }
        public string Width   { get; set; }
        public string Height  { get; set; }
        public string Channel { get; set; }
    }

    
    public partial class ManualPatternPlaybackConfigModel : ManualPlaybackConfigModel
    {
        public PatternData PatternData { get; }

        public ManualPatternPlaybackConfigModel(PatternData patternData, Credentials credential, 
                                                Resolutions reducedResolution, StreamTypes streamType, 
                                                StreamFormates streamFormat, bool isHardWare, int noSignalTimeout, int framesToSkip, bool disabled) 
        : base(patternData.CalcStreamUri(), credential, reducedResolution, streamType, streamFormat, isHardWare, noSignalTimeout, framesToSkip, disabled)
        {
            PatternData = patternData;
        }
    }
}
