/*
 * Describes a webcam playback source by address and chosen resolution, as a serializable record
 * and a model with get-only values, both converted by PlaybackConfigEx. The model defines its own
 * value equality. Its Set methods return a copy with one value changed, or, for stream type,
 * format, host address and credentials, the same instance.
 */
using System;
using Ixnotro.Common.Types;
using Ixnotro.Common.Utils;
using UtilsCommon;

namespace Ixnotro.Core.Configs.PlayBack
{
    [System.Xml.Serialization.XmlType(Namespace = "http://vendor.example/ixnotro/s60development-3.3.8-sp/Core.Config.Xml")]
    public class WebCamPlaybackConfig : PlaybackConfig
    {
        /// <summary>
        /// Mutable record fields for XmlSerializer; the shared fields come from PlaybackConfig.
        /// </summary>
        public string          Address            { get; set; }
        public bool            IsHardWare         { get; set; }
        public ResolutionModel SelectedResolution { get; set; }
    }

    public class WebCamPlaybackConfigModel : PlaybackConfigModel
    {
        public string          Address            { get; }
        public bool            IsHardWare         { get; }
        public ResolutionModel SelectedResolution { get; }
        /// <summary>
        /// defResolutions becomes the base ReducedResolution, which this type's equality and
        /// hashing leave out.
        /// </summary>
        public WebCamPlaybackConfigModel(string address, Credentials credential, Resolutions defResolutions, ResolutionModel selectedResolution, bool isHardware, int noSignalTimeout, int framesToSkip, bool disabled) : base(credential, defResolutions, noSignalTimeout, framesToSkip, disabled)
        {
            IsHardWare = isHardware;
            Address = address;
            SelectedResolution = selectedResolution;
        }

        /// <summary>
        /// True only for another webcam model that is equal under the overloaded ==; a null
        /// argument gives false.
        /// </summary>
        public override bool IsEquals(PlaybackConfigModel c)
        {
            switch (c)
            {
                case WebCamPlaybackConfigModel m when this == m: return true;
            }
            return false;
        }

        /// <summary>
        /// These operators apply only when both sides are statically typed as
        /// WebCamPlaybackConfigModel.
        /// </summary>
        public static bool operator ==(WebCamPlaybackConfigModel m1, WebCamPlaybackConfigModel m2) => Equals(m1, m2);
        public static bool operator !=(WebCamPlaybackConfigModel m1, WebCamPlaybackConfigModel m2) => !Equals(m1, m2);

        public override bool Equals(object obj) =>
            (obj is WebCamPlaybackConfigModel m && Equals(this, m));

        /// <summary>
        /// Combines the fields Equals looks at; ReducedResolution is excluded here too.
        /// </summary>
        public override int GetHashCode() =>
            Tuple.Create(
                IsHardWare,
                Address,
                Credential,
                SelectedResolution,
                NoSignalTimeout,
                FramesToSkip,
                Disabled
            ).GetHashCode();
        
        /// <summary>
        /// The same reference, or both null, is equal, and exactly one null is not.
        /// SelectedResolution is compared by Width and Height through ?., so two null resolutions
        /// count as matching.
        /// </summary>
        private static bool Equals(WebCamPlaybackConfigModel m1, WebCamPlaybackConfigModel m2)
        {
            if (ReferenceEquals(m1, m2)) return true;
            if (m1 is null || m2 is null) return false;
            return m1.IsHardWare == m2.IsHardWare &&
                   m1.NoSignalTimeout == m2.NoSignalTimeout &&
                   m1.SelectedResolution?.Width == m2.SelectedResolution?.Width &&
                   m1.SelectedResolution?.Height == m2.SelectedResolution?.Height &&
                   m1.Credential == m2.Credential &&
                   m1.Address == m2.Address &&
                   m1.FramesToSkip == m2.FramesToSkip &&
                   m1.Disabled == m2.Disabled ;
        }
        
        /// <summary>
        /// Always false, whatever IsHardWare holds, though SetIsHardWare still changes the stored
        /// flag.
        /// </summary>
        public override bool GetSetIsHardWare() => false;
        public override PlaybackConfigModel SetNoSignalTimeout(int nosignalTimeout) => new WebCamPlaybackConfigModel(Address, Credential, ReducedResolution,SelectedResolution, IsHardWare, nosignalTimeout, FramesToSkip, Disabled);
        public override PlaybackConfigModel SetDisabled(bool disabled) => new WebCamPlaybackConfigModel(Address, Credential, ReducedResolution, SelectedResolution, IsHardWare, NoSignalTimeout, FramesToSkip, disabled);
        public override PlaybackConfigModel SetFramesToSkip(int framesToSkip) => new WebCamPlaybackConfigModel(Address, Credential, ReducedResolution, SelectedResolution, IsHardWare, NoSignalTimeout, framesToSkip, Disabled);
        /// <summary>
        /// This is not part of the base contract, so callers need the concrete webcam type to
        /// change the selected resolution.
        /// </summary>
        public PlaybackConfigModel SetSelectedResolution(ResolutionModel resolution) => new WebCamPlaybackConfigModel(Address, Credential, ReducedResolution, resolution, IsHardWare, NoSignalTimeout, FramesToSkip, Disabled);
        public override PlaybackConfigModel SetResolution(Resolutions resolution) => new WebCamPlaybackConfigModel(Address, Credential, resolution, SelectedResolution, IsHardWare, NoSignalTimeout, FramesToSkip, Disabled);
        /// <summary>
        /// Webcam models keep no stream type or format, so these two return the same instance.
        /// </summary>
        public override PlaybackConfigModel SetStreamType(StreamTypes streamType) => this;
        public override PlaybackConfigModel SetStreamFormates(StreamFormates streamFormat) => this;
        public override PlaybackConfigModel SetIsHardWare(bool isHardWare) => new WebCamPlaybackConfigModel(Address, Credential, ReducedResolution, SelectedResolution, isHardWare, NoSignalTimeout, FramesToSkip, Disabled);
        /// <summary>
        /// Host address changes and new credentials are ignored; the existing model comes back with
        /// its current credential.
        /// </summary>
        public override PlaybackConfigModel SetHostAddress(Uri oldUri, Uri newUri) => this;
        public override PlaybackConfigModel SetCredentials(Credentials credential) => this;
    }
}
