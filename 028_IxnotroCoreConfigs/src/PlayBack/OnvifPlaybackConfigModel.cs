/*
 * Defines the playback source family. PlaybackConfig and its subclasses are the XML-serialized
 * records, PlaybackConfigModel and its subclasses are models with get-only values (FramesToSkip
 * aside), and PlaybackConfigEx converts between the two. Turning a model into a record encrypts
 * the credential password, and turning it back decrypts it; a type switch in each direction picks
 * the matching subtype. The ONVIF model keeps a list of stream URIs plus profile and source
 * tokens, defines value equality over its fields, and can swap one host URI for another in that
 * list.
 */
using System;
using System.Linq;
using System.Xml.Serialization;
using Ixnotro.Common.Types;
using Ixnotro.Common.Utils;
using UtilsCommon;
using Loggers;

namespace Ixnotro.Core.Configs.PlayBack
{
    /// <summary>
    /// This is a value-equal model: the overloaded ==, Equals and IsEquals all compare field
    /// contents.
    /// </summary>
    public class OnvifPlaybackConfigModel : PlaybackConfigModel
    {
        public OnvifPlaybackConfigModel(
            string[] uris,
            string profileToken,
            string sourceToken,
            Credentials credential,
            Resolutions reducedResolution,
            StreamTypes streamType,
            StreamFormates streamFormat,
            bool isHardWare,
            int noSignalTimeout,
            int framesToSkip,
            bool disabled) : base(credential, reducedResolution, noSignalTimeout, framesToSkip, disabled) 
        {
            // The array is stored as given, not copied, so later changes to the caller's array
            // show through Uris.
            Uris = uris;
            SourceToken = sourceToken;
            StreamType = streamType;
            StreamFormat = streamFormat;
            IsHardWare = isHardWare;
            ProfileToken = profileToken;
        }

        public string        ProfileToken   { get; }
        public string        SourceToken    { get; }
        public string[]      Uris           { get; }
        public StreamTypes   StreamType     { get; }
        public StreamFormates StreamFormat  { get; }
        public bool          IsHardWare     { get; }

        /// <summary>
        /// These operators apply only when both operands are statically typed as
        /// OnvifPlaybackConfigModel. Through a PlaybackConfigModel reference, == is plain reference
        /// equality.
        /// </summary>
        public static bool operator ==(OnvifPlaybackConfigModel m1, OnvifPlaybackConfigModel m2) => Equals(m1, m2);
        public static bool operator !=(OnvifPlaybackConfigModel m1, OnvifPlaybackConfigModel m2) => !Equals(m1, m2);

        public override bool Equals(object obj) =>
            (obj is OnvifPlaybackConfigModel m && Equals(this, m));

        /// <summary>
        /// Uris are joined with NoSignalTimeout as the separator, so [a, b] with timeout 5 gives
        /// a5b; this way both the timeout and every URI feed the hash. A null Uris array hashes as
        /// empty. FramesToSkip takes part in Equals but not in the hash.
        /// </summary>
        public override int GetHashCode() =>
            Tuple.Create(
                Tuple.Create(
                    string.Join($"{NoSignalTimeout}", Uris ?? new string[] { }),
                    SourceToken,
                    ProfileToken,
                    Credential,
                    StreamType,
                    StreamFormat,
                    IsHardWare,
                    ReducedResolution
                ),
                Disabled
            ).GetHashCode();
        /// <summary>
        /// The same reference, or both null, counts as equal, and exactly one null as unequal.
        /// Otherwise every field must match. Both Uris arrays must be non-null, since Length is
        /// read directly; the cheap length check runs before ArrayEquals compares the entries with
        /// string ==.
        /// </summary>
        private static bool Equals(OnvifPlaybackConfigModel m1, OnvifPlaybackConfigModel m2)
        {
            if (ReferenceEquals(m1, m2)) return true;
            if (m1 is null || m2 is null) return false;
            return m1.ReducedResolution == m2.ReducedResolution &&
                   m1.NoSignalTimeout == m2.NoSignalTimeout &&
                   m1.Credential == m2.Credential &&
                   m1.StreamType == m2.StreamType &&
                   m1.StreamFormat == m2.StreamFormat &&
                   m1.IsHardWare == m2.IsHardWare &&
                   m1.Uris.Length == m2.Uris.Length &&
                   m1.SourceToken == m2.SourceToken &&
                   m1.ProfileToken == m2.ProfileToken &&
                   m1.FramesToSkip == m2.FramesToSkip &&
                   m1.Disabled == m2.Disabled &&
                   m1.Uris.ArrayEquals(m2.Uris, (ms1, ms2) => ms1 == ms2);
        }

        /// <summary>
        /// Defers to the overloaded ==, so the result is true only for another ONVIF model with
        /// equal fields. A null argument matches no case and gives false.
        /// </summary>
        public override bool IsEquals(PlaybackConfigModel c)
        {
            switch (c)
            {
                case OnvifPlaybackConfigModel m when this == m: return true;
            }
            return false;
        }

        /// <summary>
        /// Reports the stored IsHardWare flag, as the manual model does.
        /// </summary>
        public override bool GetSetIsHardWare() => IsHardWare;
        /// <summary>
        /// Each Set method below builds a new model with one argument replaced. The Uris array is
        /// passed along by reference, so the old and new models share it.
        /// </summary>
        public override PlaybackConfigModel SetNoSignalTimeout(int nosignalTimeout) => new OnvifPlaybackConfigModel(Uris, ProfileToken, SourceToken, Credential, ReducedResolution, StreamType, StreamFormat, IsHardWare, nosignalTimeout, FramesToSkip, Disabled);
        public override PlaybackConfigModel SetDisabled(bool disabled) => new OnvifPlaybackConfigModel(Uris, ProfileToken, SourceToken, Credential, ReducedResolution, StreamType, StreamFormat, IsHardWare, NoSignalTimeout, FramesToSkip, disabled);
        public override PlaybackConfigModel SetFramesToSkip(int framesToSkip) => new OnvifPlaybackConfigModel(Uris, ProfileToken, SourceToken, Credential, ReducedResolution, StreamType, StreamFormat, IsHardWare, NoSignalTimeout, framesToSkip, Disabled);
        public override PlaybackConfigModel SetResolution(Resolutions resolution) => new OnvifPlaybackConfigModel(Uris, ProfileToken, SourceToken, Credential, resolution, StreamType, StreamFormat, IsHardWare, NoSignalTimeout, FramesToSkip, Disabled);
        public override PlaybackConfigModel SetStreamType(StreamTypes streamType) => new OnvifPlaybackConfigModel(Uris, ProfileToken, SourceToken, Credential, ReducedResolution, streamType, StreamFormat, IsHardWare, NoSignalTimeout, FramesToSkip, Disabled);
        public override PlaybackConfigModel SetStreamFormates(StreamFormates streamFormat) => new OnvifPlaybackConfigModel(Uris, ProfileToken, SourceToken, Credential, ReducedResolution, StreamType, streamFormat, IsHardWare, NoSignalTimeout, FramesToSkip, Disabled);
        public override PlaybackConfigModel SetIsHardWare(bool isHardWare) => new OnvifPlaybackConfigModel(Uris, ProfileToken, SourceToken, Credential, ReducedResolution, StreamType, StreamFormat, isHardWare, NoSignalTimeout, FramesToSkip, Disabled);
        
        public override PlaybackConfigModel SetHostAddress(Uri oldUri, Uri newUri)
        {
            var oldUriStr = oldUri.ToString();
            var newUriStr = newUri.ToString();
            LoggerEx.Log($"{Environment.NewLine}{Environment.NewLine}CHANGE: {oldUri} -> {newUriStr}{Environment.NewLine}");
            var newUris = Uris.Select(i => i == oldUriStr ? newUriStr : i).ToArray();
            var was = string.Join(Environment.NewLine, Uris);
            var @new = string.Join(Environment.NewLine, newUris);
            LoggerEx.Log($"{Environment.NewLine}{Environment.NewLine}was: {was}{Environment.NewLine}");
            LoggerEx.Log($"{Environment.NewLine}{Environment.NewLine}new: {@new}{Environment.NewLine}");
            return new OnvifPlaybackConfigModel(newUris, ProfileToken, SourceToken, Credential, ReducedResolution, StreamType, StreamFormat, IsHardWare, NoSignalTimeout, FramesToSkip, Disabled);
        }
        
        /// <summary>
        /// Replaces only the credential; the stored URIs stay as they are.
        /// </summary>
        public override PlaybackConfigModel SetCredentials(Credentials credential) => new OnvifPlaybackConfigModel(Uris, ProfileToken, SourceToken, credential, ReducedResolution, StreamType, StreamFormat, IsHardWare, NoSignalTimeout, FramesToSkip, Disabled);
    }

    /// <summary>
    /// XmlInclude lets XmlSerializer write and read these subclasses through a PlaybackConfig-typed
    /// member. A stored subtype missing here cannot be read back. The base and every subtype name
    /// the config namespace as their XML type namespace (the one they are written in anyway), so
    /// that Mono's serializer also matches the subtypes.
    /// </summary>
    [XmlInclude(typeof(ManualPlaybackConfig))]
    [XmlInclude(typeof(ManualPatternPlaybackConfig))]
    [XmlInclude(typeof(ManualPatternPlaybackConfigv2))]
    [XmlInclude(typeof(WebCamPlaybackConfig))]
    [XmlInclude(typeof(OnvifPlaybackConfig))]
    [XmlType(Namespace = "http://vendor.example/ixnotro/s60development-3.3.8-sp/Core.Config.Xml")]
    public class PlaybackConfig
    {
        /// <summary>
        /// Fields shared by every serialized subtype. The credential here holds the encrypted
        /// password, because Convert encrypts on the way out and decrypts on the way in.
        /// </summary>
        public Resolutions ReducedResolution { get; set; }
        public Credentials Credential { get; set; }
        public int NoSignalTimeout { get; set; }
        public int FramesToSkip { get; set; }
        /// <summary>
        /// Carries the model's Disabled flag under a different name in the XML record.
        /// </summary>
        public bool Disable { get; set; }
    }

    /// <summary>
    /// Base of the model family. Each subtype's Set methods return a replacement instead of
    /// mutating, so callers must keep the returned value. FramesToSkip is the one property with a
    /// public setter and can change in place.
    /// </summary>
    public abstract class PlaybackConfigModel
    {
        public Resolutions ReducedResolution { get; }
        public int NoSignalTimeout { get; }
        public int FramesToSkip { get; set; }
        public Credentials Credential { get; }
        public bool Disabled { get; }
        
        protected PlaybackConfigModel(Credentials credential, Resolutions reducedResolution, int noSignalTimeout, int framesToSkip, bool disabled)
        {
            NoSignalTimeout = noSignalTimeout;
            Credential = credential;
            ReducedResolution = reducedResolution;
            FramesToSkip = framesToSkip;
            Disabled = disabled;
        }

        /// <summary>
        /// Compares content across the abstract type; each subtype decides which other subtypes it
        /// can match.
        /// </summary>
        public abstract bool IsEquals(PlaybackConfigModel c);
        public abstract PlaybackConfigModel SetNoSignalTimeout(int nosignalTimeout);
        public abstract PlaybackConfigModel SetDisabled(bool disabled);
        /// <summary>
        /// Subtypes return their hardware flag, except the webcam model, which always returns
        /// false.
        /// </summary>
        public abstract bool GetSetIsHardWare();
        public abstract PlaybackConfigModel SetFramesToSkip(int framesToSkip);
        public abstract PlaybackConfigModel SetResolution(Resolutions resolution);
        public abstract PlaybackConfigModel SetStreamType(StreamTypes streamType);
        public abstract PlaybackConfigModel SetStreamFormates(StreamFormates streamFormat);
        public abstract PlaybackConfigModel SetIsHardWare(bool isHardWare);
        /// <summary>
        /// ONVIF models rewrite matching URIs, while the manual and webcam models return the same
        /// instance.
        /// </summary>
        public abstract PlaybackConfigModel SetHostAddress(Uri oldUri, Uri newUri);
        public abstract PlaybackConfigModel SetCredentials(Credentials credential);
    }

    /// <summary>
    /// Converts models to XML records and back. The two general overloads dispatch by runtime type
    /// to the typed overloads below.
    /// </summary>
    public static class PlaybackConfigEx
    {
        /// <summary>
        /// Case order matters. The pattern model derives from ManualPlaybackConfigModel and must be
        /// caught before the default cast, which would otherwise write it without its pattern
        /// fields. Any other unlisted subtype fails that cast with InvalidCastException, and null
        /// fails inside the manual overload.
        /// </summary>
        public static PlaybackConfig Convert(this PlaybackConfigModel dev)
        {
            switch (dev)
            {
                case ManualPatternPlaybackConfigModel pc: return pc.Convert();
                case OnvifPlaybackConfigModel pc: return pc.Convert();
                case WebCamPlaybackConfigModel pc: return pc.Convert();
                default: return ((ManualPlaybackConfigModel) dev).Convert();
            }
        }
        
        /// <summary>
        /// Both pattern records derive from ManualPlaybackConfig, so they must be matched before
        /// the default cast. A v2 record becomes a pattern model, while an obsolete one becomes a
        /// plain manual model.
        /// </summary>
        public static PlaybackConfigModel Convert(this PlaybackConfig dev)
        {
            switch (dev)
            {
                case ManualPatternPlaybackConfigv2 pc: return pc.Convert();
                case ManualPatternPlaybackConfig pc: return pc.Convert();
                case OnvifPlaybackConfig pc: return pc.Convert();
                case WebCamPlaybackConfig pc: return pc.Convert();
                default: return ((ManualPlaybackConfig) dev).Convert();
            }
        }

        /// <summary>
        /// Credential must not be null, because Encrypt reads it straight away.
        /// </summary>
        public static ManualPlaybackConfig Convert(this ManualPlaybackConfigModel dev)
        {
            return new ManualPlaybackConfig
            {
                ReducedResolution = dev.ReducedResolution,
                StreamUri         = dev.StreamUri,
                StreamType        = dev.StreamType,
                Credential        = dev.Credential.Encrypt(),
                StreamFormat      = dev.StreamFormat,
                IsHardWare        = dev.IsHardWare,
                NoSignalTimeout   = dev.NoSignalTimeout,
                FramesToSkip      = dev.FramesToSkip,
                Disable           = dev.Disabled
            };
        }

        public static ManualPlaybackConfigModel Convert(this ManualPlaybackConfig dev)
        {
            return new ManualPlaybackConfigModel(dev.StreamUri, dev.Credential.Decrypt(), dev.ReducedResolution, dev.StreamType, dev.StreamFormat, dev.IsHardWare, dev.NoSignalTimeout, dev.FramesToSkip, dev.Disable);
        }
        
        /// <summary>
        /// The stream URI itself is not written; on load, the model constructor derives it again
        /// from the pattern parts.
        /// </summary>
        public static ManualPatternPlaybackConfigv2 Convert(this ManualPatternPlaybackConfigModel dev)
        {
            return new ManualPatternPlaybackConfigv2
            {
                Channel           = dev.PatternData.Channel,
                Height            = dev.PatternData.Height,
                Width             = dev.PatternData.Width,
                Prefix            = dev.PatternData.Prefix,
                IpAddr            = dev.PatternData.IpAddr,
                Port              = dev.PatternData.Port,
                Uri               = dev.PatternData.Uri,
                ReducedResolution = dev.ReducedResolution,
                StreamType        = dev.StreamType,
                Credential        = dev.Credential.Encrypt(),
                StreamFormat      = dev.StreamFormat,
                IsHardWare        = dev.IsHardWare,
                NoSignalTimeout   = dev.NoSignalTimeout,
                FramesToSkip      = dev.FramesToSkip,
                Disable           = dev.Disabled
            };
        }

        public static ManualPatternPlaybackConfigModel Convert(this ManualPatternPlaybackConfigv2 dev)
        {
            return new ManualPatternPlaybackConfigModel
            (
                new PatternData(dev.Prefix, dev.IpAddr, dev.Port, dev.Uri, dev.Width, dev.Height, dev.Channel),
                dev.Credential.Decrypt(),
                dev.ReducedResolution,
                dev.StreamType,
                dev.StreamFormat,
                dev.IsHardWare,
                dev.NoSignalTimeout,
                dev.FramesToSkip,
                dev.Disable
            );
        }
        
        /// <summary>
        /// Only StreamUri and the shared fields are read, and the old record's pattern parts are
        /// dropped. Converting the result back therefore yields a ManualPlaybackConfig and never
        /// the obsolete type.
        /// </summary>
        public static ManualPlaybackConfigModel Convert(this ManualPatternPlaybackConfig dev)
        {
            return new ManualPlaybackConfigModel(dev.StreamUri, dev.Credential.Decrypt(), dev.ReducedResolution, dev.StreamType, dev.StreamFormat, dev.IsHardWare, dev.NoSignalTimeout, dev.FramesToSkip, dev.Disable);
        }

        /// <summary>
        /// Uris is handed over by reference, so the record and the model share one array.
        /// </summary>
        public static OnvifPlaybackConfig Convert(this OnvifPlaybackConfigModel dev)
        {
            return new OnvifPlaybackConfig
            {
                ReducedResolution = dev.ReducedResolution,
                Uris              = dev.Uris,
                SourceToken       = dev.SourceToken,
                ProfileToken       = dev.ProfileToken,
                Credential        = dev.Credential.Encrypt(),
                StreamType        = dev.StreamType,
                StreamFormat      = dev.StreamFormat,
                IsHardWare        = dev.IsHardWare,
                NoSignalTimeout   = dev.NoSignalTimeout,
                FramesToSkip      = dev.FramesToSkip,
                Disable           = dev.Disabled
            };
        }
        
        public static OnvifPlaybackConfigModel Convert(this OnvifPlaybackConfig dev)
        {
            var uris = dev.Uris;
            var sourceToken = dev.SourceToken;
            return new OnvifPlaybackConfigModel (uris, dev.ProfileToken, sourceToken, dev.Credential.Decrypt(), dev.ReducedResolution, dev.StreamType, dev.StreamFormat, dev.IsHardWare, dev.NoSignalTimeout, dev.FramesToSkip, dev.Disable);
        }
        
        public static WebCamPlaybackConfig Convert(this WebCamPlaybackConfigModel dev)
        {
            return new WebCamPlaybackConfig
            {
                ReducedResolution = dev.ReducedResolution,
                SelectedResolution = dev.SelectedResolution,
                Address           = dev.Address,
                Credential        = dev.Credential.Encrypt(),
                IsHardWare        = dev.IsHardWare,
                NoSignalTimeout   = dev.NoSignalTimeout,
                FramesToSkip      = dev.FramesToSkip,
                Disable           = dev.Disabled
            };
        }
        
        public static WebCamPlaybackConfigModel Convert(this WebCamPlaybackConfig dev)
        {
            return new WebCamPlaybackConfigModel(dev.Address, dev.Credential.Decrypt(), dev.ReducedResolution, dev.SelectedResolution, dev.IsHardWare, dev.NoSignalTimeout, dev.FramesToSkip, dev.Disable);
        }

        /// <summary>
        /// Returns a new Credentials with the same user name, and only the password passed through
        /// EncriptUtils; the argument is left untouched. A null creds throws on the first property
        /// read.
        /// </summary>
        public static Credentials Encrypt(this Credentials creds)
        {
            return new Credentials
            {
                UserName = creds.UserName,
                Password = EncriptUtils.Encrypt(creds.Password)
            };
        }
        
        /// <summary>
        /// Counterpart of Encrypt, applied when a record is turned into a model.
        /// </summary>
        public static Credentials Decrypt(this Credentials creds)
        {
            return new Credentials
            {
                UserName = creds.UserName,
                Password = EncriptUtils.Decrypt(creds.Password)
            };
        }
    }
}
