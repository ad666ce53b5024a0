/*
 * Describes where a video device's stream comes from. Each PlaybackModel subclass fixes a camera
 * type and a default display name and decides what GetUri returns, while the base class holds the
 * credentials. Manual and pattern streams return their stored URI, web cameras return their
 * address, and ONVIF returns the first of several URIs.
 */
using System.Linq;
using Ixnotro.Common.Types;

namespace PanelDevices.Models
{
    internal abstract class PlaybackModel
    {
        public Credentials Credentials { get; }

        protected PlaybackModel(Credentials credentials) => Credentials = credentials;

        public abstract string DefaultName { get; }
        public abstract CameraTypes CameraType { get; }
        public abstract string GetUri();
    }

    internal class ManualPlaybackModel : PlaybackModel
    {
        public ManualPlaybackModel(string streamUri, Credentials credentials) : base(credentials)
        {
            StreamUri = streamUri;
        }

        public override string DefaultName => "IP stream";
        public override CameraTypes CameraType => CameraTypes.RtspStream;
        public string StreamUri { get; }

        public override string GetUri() => StreamUri;
    }

    internal class ManualPatternPlaybackModel : PlaybackModel
    {
        public ManualPatternPlaybackModel(string streamUri, string streamPattern, Credentials credentials)
            : base(credentials)
        {
            StreamUri = streamUri;
            StreamPattern = streamPattern;
        }

        public override string DefaultName => "IP stream";
        /// <summary>
        /// This is reported as Mjpeg, unlike the plain manual stream, and the extra StreamPattern
        /// plays no part in GetUri.
        /// </summary>
        public override CameraTypes CameraType => CameraTypes.Mjpeg;
        public string StreamUri { get; }
        public string StreamPattern { get; }

        public override string GetUri() => StreamUri;
    }

    internal class OnvifPlaybackModel : PlaybackModel
    {
        public OnvifPlaybackModel(string[] uris, string name, Credentials credentials) : base(credentials)
        {
            Uris = uris;
            // Among these four kinds, ONVIF is the only one whose DefaultName comes from the
            // caller rather than a fixed text.
            DefaultName = name;
        }

        public override string DefaultName { get; }
        public override CameraTypes CameraType => CameraTypes.Onvif;
        public string[] Uris { get; }

        /// <summary>
        /// An empty array yields an empty string instead of null: {} gives "", and {"a", "b"} gives
        /// "a".
        /// </summary>
        public override string GetUri() => Uris.FirstOrDefault() ?? "";
    }

    internal class WebPlaybackModel : PlaybackModel
    {
        public WebPlaybackModel(string address, Credentials credentials) : base(credentials) => Address = address;

        public override string DefaultName => "Web camera";
        public override CameraTypes CameraType => CameraTypes.Web;
        public string Address { get; }

        public override string GetUri() => Address;
    }
}
