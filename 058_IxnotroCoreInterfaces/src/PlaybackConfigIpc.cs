/*
 * Defines the playback settings sent over IPC: a base class with the shared fields, four
 * source-specific subclasses (ONVIF, webcam, manual pattern and manual URI), and extension methods
 * that map them to and from the core playback models. The KnownType attributes let a data contract
 * serializer accept any of the four subclasses where the base type is declared. Each mapping
 * direction tests the runtime type against the subclasses in turn and builds the matching type on
 * the other side; null input or an unmatched type yields null. Under data contract serialization
 * only members marked DataMember are carried.
 */
using System;
using System.Runtime.Serialization;
using Ixnotro.Common.Types;
using Ixnotro.Common.Utils;
using Ixnotro.Core.Configs.PlayBack;

namespace Ixnotro.Core.Interfaces
{
    /// <summary>
    /// Each subclass has to be listed here, or a data contract serializer rejects it when it
    /// appears in a member typed as the base class.
    /// </summary>
    [KnownType(typeof(ManualPlaybackConfigIpc))]
    [KnownType(typeof(ManualPatternPlaybackConfigIpc))]
    [KnownType(typeof(WebCamPlaybackConfigIpc))]
    [KnownType(typeof(OnvifPlaybackConfigIpc))]
    [Serializable]
    [DataContract]
    public class PlaybackConfigModelIpc
    {
        /// <summary>
        /// Shared by every source type and copied in every branch of both mappings.
        /// </summary>
        [DataMember]
        public Resolutions ReducedResolution { get; set; }

        [DataMember]
        public Credentials Credential { get; set; }

        [DataMember]
        public int NoSignalTimeout { get; set; }

        [DataMember]
        public int FramesToSkip { get; set; }

        [DataMember]
        public bool Disabled { get; set; }

        /// <summary>
        /// Lists only the resolution, timeout and disabled flag, each on its own line; credentials
        /// and frames-to-skip are not printed.
        /// </summary>
        public override string ToString()
        {
            return Environment.NewLine + "ReducedResolution:" + ReducedResolution
                   + Environment.NewLine + "No signal timeout:" + NoSignalTimeout
                   + Environment.NewLine + "Disabled: " + Disabled;
        }
    }

    /// <summary>
    /// Carries the stream URIs plus profile and source tokens; both mappings pass the Uris array
    /// along as the same reference.
    /// </summary>
    [Serializable]
    [DataContract]
    public class OnvifPlaybackConfigIpc : PlaybackConfigModelIpc
    {
        [DataMember]
        public StreamTypes StreamType { get; set; }

        [DataMember]
        public StreamFormates StreamFormat { get; set; }
        
        [DataMember]
        public bool IsHardWare { get; set; }

        [DataMember]
        public string ProfileToken { get; set; }

        [DataMember]
        public string SourceToken { get; set; }

        [DataMember]
        public string[] Uris { get; set; }
    }

    /// <summary>
    /// Stores the chosen capture size as two ints, where 0 means none selected, because the
    /// mappings turn a null resolution into 0 by 0 and back.
    /// </summary>
    [Serializable]
    [DataContract]
    public class WebCamPlaybackConfigIpc : PlaybackConfigModelIpc
    {
        public WebCamPlaybackConfigIpc()
        {

        }

        /// <summary>
        /// Sets only the address, hardware flag and size; the stream type, format and base fields
        /// keep their defaults until assigned.
        /// </summary>
        public WebCamPlaybackConfigIpc(String @address, bool isHardware, int selectedWidth, int selectedHeight)
        {
            Address = address;
            IsHardWare = isHardware;
            SelectedWidth = selectedWidth;
            SelectedHeight = selectedHeight;
        }

        [DataMember]
        public StreamTypes StreamType { get; set; }

        [DataMember]
        public StreamFormates StreamFormat { get; set; }

        [DataMember]
        public String Address { get; set; }
        [DataMember]
        public bool IsHardWare { get; set; }

        [DataMember]
        public int SelectedWidth { get; set; }

        [DataMember]
        public int SelectedHeight { get; set; }

    }

    /// <summary>
    /// Parts of an address pattern for manual pattern sources; Width and Height are strings here,
    /// unlike the webcam ints, and are copied as strings into PatternData.
    /// </summary>
    [Serializable]
    [DataContract]
    public class PatternDataIpc
    {
        [DataMember]
        public string Prefix { get; set; }

        [DataMember]
        public string IpAddr { get; set; }

        [DataMember]
        public int Port { get; set; }

        [DataMember]
        public string Uri { get; set; }

        [DataMember]
        public string Width { get; set; }

        [DataMember]
        public string Height { get; set; }

        [DataMember]
        public string Channel { get; set; }
    }

    /// <summary>
    /// Its Data must be set before conversion, since CreatePlaybackModel reads Data's members
    /// without a null check and would throw NullReferenceException.
    /// </summary>
    [Serializable]
    [DataContract]
    public class ManualPatternPlaybackConfigIpc : PlaybackConfigModelIpc
    {
        [DataMember]
        public StreamTypes StreamType { get; set; }

        [DataMember]
        public StreamFormates StreamFormat { get; set; }

        [DataMember]
        public bool IsHardWare { get; set; }

        [DataMember]
        public PatternDataIpc Data { get; set; }
    }

    /// <summary>
    /// Points at one full stream URI instead of a pattern.
    /// </summary>
    [Serializable]
    [DataContract]
    public class ManualPlaybackConfigIpc : PlaybackConfigModelIpc
    {
        [DataMember]
        public StreamTypes StreamType { get; set; }

        [DataMember]
        public StreamFormates StreamFormat { get; set; }

        [DataMember]
        public bool IsHardWare { get; set; }

        [DataMember]
        public String StreamUri { get; set; }
    }

    public static class PlaybackConfigModelIpcExt
    {
        /// <summary>
        /// Returns null for null input. Subclass tests run in the order ONVIF, webcam, manual
        /// pattern, manual; none of the four inherits from another, so the order does not change
        /// the result. A plain base-class instance falls through to null.
        /// </summary>
        public static PlaybackConfigModel CreatePlaybackModel(this PlaybackConfigModelIpc playback)
        {
            if (playback == null)
            {
                return null;
            }

            if (playback is OnvifPlaybackConfigIpc onvifPlayback)
            {
                return new OnvifPlaybackConfigModel(
                    onvifPlayback.Uris,
                    onvifPlayback.ProfileToken,
                    onvifPlayback.SourceToken,
                    onvifPlayback.Credential,
                    onvifPlayback.ReducedResolution,
                    onvifPlayback.StreamType, 
                    onvifPlayback.StreamFormat,
                    onvifPlayback.IsHardWare, onvifPlayback.NoSignalTimeout, onvifPlayback.FramesToSkip, onvifPlayback.Disabled);
            }
            if (playback is WebCamPlaybackConfigIpc wcPlayback)
            {
                // Builds a resolution only when both sizes are positive. For example, 1280 by 0
                // gives null, meaning no size chosen, while 1280 by 720 gives a model of that
                // size.
                var resolution = wcPlayback.SelectedHeight > 0 && wcPlayback.SelectedWidth > 0
                    ? new ResolutionModel
                    {
                        Width = wcPlayback.SelectedWidth,
                        Height = wcPlayback.SelectedHeight
                    }
                    : null;
                return new WebCamPlaybackConfigModel(wcPlayback.Address,
                    wcPlayback.Credential, 
                    wcPlayback.ReducedResolution, resolution, wcPlayback.IsHardWare, wcPlayback.NoSignalTimeout, wcPlayback.FramesToSkip, wcPlayback.Disabled);
            }

            if (playback is ManualPatternPlaybackConfigIpc manualPattern)
            {
                // Rebuilds the pattern as a PatternData with seven values in the order prefix, IP
                // address, port, URI, width, height, channel; the order must match that
                // constructor.
                return new ManualPatternPlaybackConfigModel(
                             new PatternData(manualPattern.Data.Prefix, manualPattern.Data.IpAddr, manualPattern.Data.Port, manualPattern.Data.Uri, manualPattern.Data.Width, manualPattern.Data.Height, manualPattern.Data.Channel),
                             manualPattern.Credential,
                         manualPattern.ReducedResolution, manualPattern.StreamType, manualPattern.StreamFormat, manualPattern.IsHardWare, manualPattern.NoSignalTimeout, manualPattern.FramesToSkip, manualPattern.Disabled);
            }

            if (playback is ManualPlaybackConfigIpc manualPlayback)
            {
                return new ManualPlaybackConfigModel(manualPlayback.StreamUri,
                    manualPlayback.Credential,
                    manualPlayback.ReducedResolution, manualPlayback.StreamType, manualPlayback.StreamFormat, manualPlayback.IsHardWare, manualPlayback.NoSignalTimeout, manualPlayback.FramesToSkip, manualPlayback.Disabled);
            }
            
            return null;
        }

        /// <summary>
        /// Mirror of the method above for the model side: the same null handling and the same
        /// subtype order, matched on the model types, with null for anything unmatched.
        /// </summary>
        public static PlaybackConfigModelIpc CreatePlaybackModel(this PlaybackConfigModel playback)
        {
            if (playback == null)
            {
                return null;
            }

            if (playback is OnvifPlaybackConfigModel onvifPlayback)
            {
                return new OnvifPlaybackConfigIpc
                {
                    Uris = onvifPlayback.Uris,
                    ProfileToken = onvifPlayback.ProfileToken,
                    SourceToken = onvifPlayback.SourceToken,
                    Credential = onvifPlayback.Credential, 
                    ReducedResolution = onvifPlayback.ReducedResolution,
                    StreamType = onvifPlayback.StreamType,
                    StreamFormat = onvifPlayback.StreamFormat,
                    IsHardWare = onvifPlayback.IsHardWare, NoSignalTimeout = onvifPlayback.NoSignalTimeout, FramesToSkip = onvifPlayback.FramesToSkip, Disabled = onvifPlayback.Disabled
                };
            }
            if (playback is WebCamPlaybackConfigModel wcPlayback)
            {
                return new WebCamPlaybackConfigIpc
                {
                    SelectedWidth = wcPlayback.SelectedResolution?.Width ?? 0,
                    SelectedHeight = wcPlayback.SelectedResolution?.Height ?? 0,
                    Address = wcPlayback.Address,
                    Credential = wcPlayback.Credential, ReducedResolution = wcPlayback.ReducedResolution,
                    IsHardWare = wcPlayback.IsHardWare, NoSignalTimeout = wcPlayback.NoSignalTimeout, FramesToSkip = wcPlayback.FramesToSkip, Disabled = wcPlayback.Disabled
                };
            }
            if (playback is ManualPatternPlaybackConfigModel manualPatternPlayback)
            {
                // Expands the model's PatternData into a new PatternDataIpc; a null PatternData on
                // the model throws here.
                return new ManualPatternPlaybackConfigIpc()
                {
                    Data = new PatternDataIpc()
                    {
                        Channel = manualPatternPlayback.PatternData.Channel,
                        Height = manualPatternPlayback.PatternData.Height,
                        Width = manualPatternPlayback.PatternData.Width,
                        Prefix = manualPatternPlayback.PatternData.Prefix,
                        IpAddr = manualPatternPlayback.PatternData.IpAddr,
                        Port = manualPatternPlayback.PatternData.Port,
                        Uri = manualPatternPlayback.PatternData.Uri,
                    },
                    Credential = manualPatternPlayback.Credential, IsHardWare = manualPatternPlayback.IsHardWare, ReducedResolution = manualPatternPlayback.ReducedResolution,
                    StreamFormat = manualPatternPlayback.StreamFormat, StreamType = manualPatternPlayback.StreamType, NoSignalTimeout = manualPatternPlayback.NoSignalTimeout, FramesToSkip = manualPatternPlayback.FramesToSkip, Disabled = manualPatternPlayback.Disabled
                };
            }
            if (playback is ManualPlaybackConfigModel manualPlayback)
            {
                return new ManualPlaybackConfigIpc
                {
                    StreamUri = manualPlayback.StreamUri,
                    Credential = manualPlayback.Credential, IsHardWare = manualPlayback.IsHardWare, ReducedResolution = manualPlayback.ReducedResolution,
                    StreamType = manualPlayback.StreamType,
                    StreamFormat = manualPlayback.StreamFormat, NoSignalTimeout = manualPlayback.NoSignalTimeout, FramesToSkip = manualPlayback.FramesToSkip, Disabled = manualPlayback.Disabled 
                };
            }
            
            return null;
        }
    }
}
