/*
 * Models a video source as a VideoDeviceModel with an id, name, stream type, creation time and one
 * PlaybackModel. PlaybackModel is the abstract base for four source kinds: a direct stream URI, a
 * pattern built from PatternData, an ONVIF URI list and a web camera address. Each kind reports
 * its CameraType and a default name, and turns its data into an address through GetUri.
 * VideoDeviceModel forwards CameraType to its playback model. It exposes the stored creation time
 * only for the two manual kinds and returns DateTime.MinValue for the others.
 */
using System;
using System.Linq;
using Ixnotro.Common.Utils;
using Ixnotro.Common.Utils.DevicesManagement;
using DiscoveryManagerContract;

namespace Ixnotro.Common.Types
{

    /// <summary>
    /// Each subclass passes its credentials through this base constructor exactly once, and decides
    /// in GetUri how its own data becomes an address.
    /// </summary>
    public abstract class PlaybackModel
    {
        public abstract string DefaultName { get; }
        public abstract CameraTypes CameraType { get; }
        public abstract string GetUri();
        public Credentials Credentials { get; }

        protected PlaybackModel(Credentials credentials)
        {
            Credentials = credentials;
        }
    }

    public class ManualPlaybackModel : PlaybackModel
    {
        public override string DefaultName => "IP stream";
        public override CameraTypes CameraType => CameraTypes.Manual;
        public string StreamUri { get; }

        public ManualPlaybackModel(string streamUri, Credentials credentials) : base(credentials)
        {
            StreamUri = streamUri;
        }

        public override string GetUri()
        {
            return StreamUri;
        }
    }

    public class ManualPatternPlaybackModel : PlaybackModel
    {
        public override string DefaultName => "IP stream";
        public override CameraTypes CameraType => CameraTypes.ManualPattern;
        public PatternData PatternData { get; }

        public ManualPatternPlaybackModel(PatternData patternData, Credentials credentials) : base(credentials)
        {
            this.PatternData = patternData;
        }

        /// <summary>
        /// Builds the address on every call by passing the pattern data and credentials to
        /// PatternUriConstructor; nothing is cached.
        /// </summary>
        public override string GetUri()
        {
            return PatternUriConstructor.GetUri(this.PatternData, this.Credentials);
        }
    }

    public class OnvifPlaybackModel : PlaybackModel
    {
        /// <summary>
        /// Unlike the other kinds, whose names are fixed strings, this name comes from the
        /// constructor.
        /// </summary>
        public override string DefaultName { get; }
        public override CameraTypes CameraType => CameraTypes.Onvif;
        public string[] Uris { get; }

        public OnvifPlaybackModel(string[] uris, string name, Credentials credentials) : base(credentials)
        {
            Uris = uris;
            DefaultName = name;
        }

        /// <summary>
        /// Onvif camera returns collection of uris, but we use only first.
        /// </summary>
        /// <returns></returns>
        public override string GetUri()
        {
            // An empty array or a null first entry gives "" (for example, {} returns ""), while a
            // null Uris array makes FirstOrDefault throw ArgumentNullException.
            return Uris.FirstOrDefault() ?? "";
        }
    }

    public class WebPlaybackModel : PlaybackModel
    {
        public override string DefaultName => "Web camera";
        public override CameraTypes CameraType => CameraTypes.Webcam;
        public string Address { get; }
        /// <summary>
        /// GetUri returns only Address; the selected resolution is not part of the address.
        /// </summary>
        public Resolution SelectedResolution { get; }

        public WebPlaybackModel(string address, Resolution selected, Credentials credentials) : base(credentials)
        {
            Address = address;
            SelectedResolution = selected;
        }

        public override string GetUri()
        {
            return Address;
        }
    }


    public class VideoDeviceModel : IVideoDeviceModel
    {
        /// <summary>
        /// Kept private because CreationTime returns it only for manual and manual-pattern devices.
        /// </summary>
        private readonly DateTime _creationTime;

        public Guid Id { get; }
        public string Name { get; }
        public StreamTypes StreamType { get; }
        public PlaybackModel PlaybackModel { get; }

        public VideoDeviceModel(Guid id, 
            DateTime creationTime,
            StreamTypes streamType, 
            string name, 
            PlaybackModel playbackModel)
        {
            _creationTime = creationTime;
            Id = id;
            Name = name;
            PlaybackModel = playbackModel;
            StreamType = streamType;
        }

        /// <summary>
        /// Reads through PlaybackModel, so this throws NullReferenceException when the playback
        /// model is null, and so does CreationTime.
        /// </summary>
        public CameraTypes CameraType => PlaybackModel.CameraType;

        /// <summary>
        /// creation time of manual, manual pattern devices
        /// </summary>
        public DateTime CreationTime => PlaybackModel.CameraType == CameraTypes.Manual || PlaybackModel.CameraType == CameraTypes.ManualPattern ? _creationTime : DateTime.MinValue;

        /// <summary>
        /// Looks up a public property of VideoDeviceModel by exact name through reflection and
        /// returns its ToString text. An unknown name or a null value gives null. For example,
        /// "Name" returns the name, while "_creationTime" returns null because it is a field.
        /// </summary>
        public string GetPropertyString(string propName)
        {
            return typeof(VideoDeviceModel).GetProperty(propName)?.GetValue(this)?.ToString();
        }
    }
}
