/*
 * Holds a manual playback source given by a fixed stream URI, as a mutable class that is
 * serialized and as a model with get-only values built from it by PlaybackConfigEx.Convert. The
 * model's Set methods never change the instance. Each one except SetHostAddress returns a new
 * model with one value replaced and all others copied.
 */
using System;
using Ixnotro.Common.Types;

namespace Ixnotro.Core.Configs.PlayBack
{
    public partial class ManualPlaybackConfig : PlaybackConfig
    {
        /// <summary>
        /// These properties are settable so XmlSerializer can write and read them; the shared
        /// fields live in PlaybackConfig.
        /// </summary>
        public string       StreamUri    { get; set; }
        public StreamTypes  StreamType   { get; set; }
        public StreamFormates StreamFormat { get; set; }
        public bool         IsHardWare   { get; set; }
    }

    public partial class ManualPlaybackConfigModel : PlaybackConfigModel
    {
        public string       StreamUri    { get; }
        public StreamTypes  StreamType   { get; }
        public StreamFormates StreamFormat { get; }
        public bool         IsHardWare   { get; }

        public ManualPlaybackConfigModel(string streamUri, Credentials credential, Resolutions reducedResolution, StreamTypes streamType, StreamFormates streamFormat, bool isHardWare, int noSignalTimeout, int framesToSkip, bool disabled) : base(credential, reducedResolution, noSignalTimeout, framesToSkip, disabled)
        {
            // A null URI is rejected here, so every model of this type, including pattern models,
            // carries a stream URI.
            StreamUri = streamUri ?? throw new ArgumentNullException(nameof(streamUri));
            StreamType = streamType;
            StreamFormat = streamFormat;
            IsHardWare = isHardWare;
        }

        /// <summary>
        /// The result is true only for another ManualPlaybackConfigModel, or a subclass such as the
        /// pattern model, with the same field values. PatternData is not compared. Credential is
        /// compared with ==, which is reference equality unless Credentials overloads it.
        /// </summary>
        public override bool IsEquals(PlaybackConfigModel c)
        {
            switch (c)
            {
                case ManualPlaybackConfigModel m
                    when StreamUri == m.StreamUri &&
                         StreamType == m.StreamType &&
                         StreamFormat == m.StreamFormat &&
                         IsHardWare == m.IsHardWare &&
                         NoSignalTimeout == m.NoSignalTimeout &&
                         Credential == m.Credential &&
                         FramesToSkip == m.FramesToSkip &&
                         ReducedResolution == m.ReducedResolution &&
                         Disabled == m.Disabled: return true;
            }

            return false;
        }

        public override bool GetSetIsHardWare() => IsHardWare;
        /// <summary>
        /// Each Set method below calls the constructor with one argument swapped, so the URI check
        /// runs again on every copy.
        /// </summary>
        public override PlaybackConfigModel SetNoSignalTimeout(int nosignalTimeout) => new ManualPlaybackConfigModel(StreamUri, Credential, ReducedResolution, StreamType, StreamFormat, IsHardWare, nosignalTimeout, FramesToSkip, Disabled);
        public override PlaybackConfigModel SetDisabled(bool disabled) => new ManualPlaybackConfigModel(StreamUri, Credential, ReducedResolution, StreamType, StreamFormat, IsHardWare, NoSignalTimeout, FramesToSkip, disabled);
        public override PlaybackConfigModel SetFramesToSkip(int framesToSkip) => new ManualPlaybackConfigModel(StreamUri, Credential, ReducedResolution, StreamType, StreamFormat, IsHardWare, NoSignalTimeout, framesToSkip, Disabled);
        public override PlaybackConfigModel SetResolution(Resolutions resolution) => new ManualPlaybackConfigModel(StreamUri, Credential, resolution, StreamType, StreamFormat, IsHardWare, NoSignalTimeout, FramesToSkip, Disabled);
        public override PlaybackConfigModel SetStreamType(StreamTypes streamType) => new ManualPlaybackConfigModel(StreamUri, Credential, ReducedResolution, streamType, StreamFormat, IsHardWare, NoSignalTimeout, FramesToSkip, Disabled);
        public override PlaybackConfigModel SetStreamFormates(StreamFormates streamFormat)=> new ManualPlaybackConfigModel(StreamUri, Credential, ReducedResolution, StreamType, streamFormat, IsHardWare, NoSignalTimeout, FramesToSkip, Disabled);
        public override PlaybackConfigModel SetIsHardWare(bool isHardWare)=> new ManualPlaybackConfigModel(StreamUri, Credential, ReducedResolution, StreamType, StreamFormat, isHardWare, NoSignalTimeout, FramesToSkip, Disabled);
        /// <summary>
        /// A manual URI is not rewritten when a host address changes; the same instance comes back.
        /// </summary>
        public override PlaybackConfigModel SetHostAddress(Uri oldUri, Uri newUri) => this;

        public override PlaybackConfigModel SetCredentials(Credentials credential) => new ManualPlaybackConfigModel(StreamUri, credential, ReducedResolution, StreamType, StreamFormat, IsHardWare, NoSignalTimeout, FramesToSkip, Disabled);
    }
}
