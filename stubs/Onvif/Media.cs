// Stand-in for the ONVIF client libraries (see Discovery.cs): the device and media service calls
// 011 DiscoveryManager makes - GetCapabilities (to find the media service), GetProfiles and
// GetStreamUri - as SOAP 1.2 POSTs, with a WS-Security UsernameToken digest when a user is given.
using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;
using System.Security;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Xml;
using System.Xml.Linq;
using onvif.services;

namespace onvif.services
{
    public enum VideoEncoding
    {
        JPEG,
        MPEG4,
        H264
    }

    public enum StreamType
    {
        RTPUnicast,
        RTPMulticast
    }

    public enum TransportProtocol
    {
        UDP,
        TCP,
        RTSP,
        HTTP
    }

    public class Transport
    {
        public TransportProtocol protocol { get; set; }
    }

    public class StreamSetup
    {
        public StreamType stream { get; set; }
        public Transport transport { get; set; }
    }

    public class VideoResolution
    {
        public int width { get; set; }
        public int height { get; set; }
    }

    public class VideoSourceConfiguration
    {
        public string token { get; set; }
        public string sourceToken { get; set; }
    }

    public class VideoEncoderConfiguration
    {
        public string token { get; set; }
        public VideoEncoding encoding { get; set; }
        public VideoResolution resolution { get; set; }
    }

    public class Profile
    {
        public string token { get; set; }
        public string name { get; set; }
        public VideoSourceConfiguration videoSourceConfiguration { get; set; }
        public VideoEncoderConfiguration videoEncoderConfiguration { get; set; }
    }

    public class MediaUri
    {
        public string uri { get; set; }
        public bool invalidAfterConnect { get; set; }
        public bool invalidAfterReboot { get; set; }
        public TimeSpan timeout { get; set; }
    }

    public interface IMediaAsync
    {
        IObservable<Profile[]> GetProfiles();
        IObservable<MediaUri> GetStreamUri(StreamSetup setup, string profileToken);
    }
}

namespace odm.onvif
{
    public interface INvtSession : IMediaAsync
    {
    }

    public class NvtSessionFactory
    {
        readonly NetworkCredential _credential;

        public NvtSessionFactory(NetworkCredential credential)
        {
            _credential = credential;
        }

        /// <summary>
        /// Asks the device service addresses in turn for the media service address; the first that
        /// answers gives the session, else the last error is reported.
        /// </summary>
        public IObservable<INvtSession> CreateSession(Uri[] uris) => Observable.FromAsync<INvtSession>(async ct =>
        {
            Exception last = new ArgumentException("No device service address");
            foreach (var uri in uris ?? new Uri[0])
            {
                try
                {
                    var caps = await Soap.Call(uri, _credential,
                        "<GetCapabilities xmlns=\"http://www.onvif.org/ver10/device/wsdl\"><Category>Media</Category></GetCapabilities>", ct);
                    var media = caps.Descendants().First(e => e.Name.LocalName == "Media").Child("XAddr").Value.Trim();
                    return new NvtSession(new Uri(media), _credential);
                }
                catch (Exception e)
                {
                    last = e;
                }
            }
            throw last;
        });

        class NvtSession : INvtSession
        {
            const string Trt = "http://www.onvif.org/ver10/media/wsdl";
            const string Tt = "http://www.onvif.org/ver10/schema";

            readonly Uri _media;
            readonly NetworkCredential _credential;

            public NvtSession(Uri media, NetworkCredential credential)
            {
                _media = media;
                _credential = credential;
            }

            public IObservable<Profile[]> GetProfiles() => Observable.FromAsync(async ct =>
            {
                var resp = await Soap.Call(_media, _credential, "<GetProfiles xmlns=\"" + Trt + "\"/>", ct);
                return resp.Elements().Where(e => e.Name.LocalName == "Profiles").Select(p =>
                {
                    var src = p.Child("VideoSourceConfiguration");
                    var enc = p.Child("VideoEncoderConfiguration");
                    return new Profile
                    {
                        token = (string)p.Attribute("token"),
                        name = p.Child("Name")?.Value,
                        videoSourceConfiguration = src == null ? null : new VideoSourceConfiguration
                        {
                            token = (string)src.Attribute("token"),
                            sourceToken = src.Child("SourceToken")?.Value
                        },
                        videoEncoderConfiguration = enc == null ? null : new VideoEncoderConfiguration
                        {
                            token = (string)enc.Attribute("token"),
                            encoding = (VideoEncoding)Enum.Parse(typeof(VideoEncoding), enc.Child("Encoding").Value.Trim()),
                            resolution = new VideoResolution
                            {
                                width = int.Parse(enc.Child("Resolution").Child("Width").Value),
                                height = int.Parse(enc.Child("Resolution").Child("Height").Value)
                            }
                        }
                    };
                }).ToArray();
            });

            public IObservable<MediaUri> GetStreamUri(StreamSetup setup, string profileToken) => Observable.FromAsync(async ct =>
            {
                var stream = setup.stream == StreamType.RTPUnicast ? "RTP-Unicast" : "RTP-Multicast";
                var resp = await Soap.Call(_media, _credential,
                    "<GetStreamUri xmlns=\"" + Trt + "\"><StreamSetup><Stream xmlns=\"" + Tt + "\">" + stream + "</Stream>" +
                    "<Transport xmlns=\"" + Tt + "\"><Protocol>" + setup.transport.protocol + "</Protocol></Transport></StreamSetup>" +
                    "<ProfileToken>" + SecurityElement.Escape(profileToken) + "</ProfileToken></GetStreamUri>", ct);
                var uri = resp.Child("MediaUri");
                var timeout = uri.Child("Timeout")?.Value;
                return new MediaUri
                {
                    uri = uri.Child("Uri").Value.Trim(),
                    invalidAfterConnect = uri.Child("InvalidAfterConnect")?.Value.Trim() == "true",
                    invalidAfterReboot = uri.Child("InvalidAfterReboot")?.Value.Trim() == "true",
                    timeout = string.IsNullOrWhiteSpace(timeout) ? TimeSpan.Zero : XmlConvert.ToTimeSpan(timeout.Trim())
                };
            });
        }
    }

    static class Soap
    {
        const string Env = "http://www.w3.org/2003/05/soap-envelope";
        const string Wsse = "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-secext-1.0.xsd";
        const string Wsu = "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-utility-1.0.xsd";
        const string Digest = "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-username-token-profile-1.0#PasswordDigest";
        const string Base64 = "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-soap-message-security-1.0#Base64Binary";

        public static XElement Child(this XElement e, string name) =>
            e?.Elements().FirstOrDefault(i => i.Name.LocalName == name);

        /// <summary>
        /// Posts the body and returns the first element of the reply body. HTTP 401 and the ONVIF
        /// authorization faults become UnauthorizedAccessException, other faults an Exception with
        /// the fault reason.
        /// </summary>
        public static async Task<XElement> Call(Uri uri, NetworkCredential credential, string body, CancellationToken ct)
        {
            var envelope = "<s:Envelope xmlns:s=\"" + Env + "\">" + Header(credential) + "<s:Body>" + body + "</s:Body></s:Envelope>";
            using (var http = new HttpClient(new HttpClientHandler { Credentials = credential }))
            using (var resp = await http.PostAsync(uri, new StringContent(envelope, Encoding.UTF8, "application/soap+xml"), ct))
            {
                if (resp.StatusCode == HttpStatusCode.Unauthorized)
                    throw new UnauthorizedAccessException("Access is unauthorized");
                var doc = XDocument.Parse(await resp.Content.ReadAsStringAsync());
                var fault = doc.Descendants().FirstOrDefault(e => e.Name.LocalName == "Fault");
                if (fault != null)
                {
                    var codes = fault.Descendants().Where(e => e.Name.LocalName == "Value").Select(e => e.Value).ToArray();
                    if (codes.Any(c => new[] { "NotAuthorized", "UserNotAuthorized", "FailedAuthentication", "OperationProhibited" }.Any(c.EndsWith)))
                        throw new UnauthorizedAccessException("Access is unauthorized");
                    var reason = fault.Descendants().FirstOrDefault(e => e.Name.LocalName == "Text")?.Value;
                    throw new Exception(reason ?? string.Join(" ", codes));
                }
                resp.EnsureSuccessStatusCode();
                return doc.Descendants().First(e => e.Name.LocalName == "Body").Elements().First();
            }
        }

        /// <summary>
        /// UsernameToken with PasswordDigest = Base64(SHA1(nonce + created + password)); none for an
        /// anonymous call.
        /// </summary>
        static string Header(NetworkCredential credential)
        {
            if (string.IsNullOrEmpty(credential?.UserName)) return "";
            var nonce = new byte[16];
            using (var rng = RandomNumberGenerator.Create()) rng.GetBytes(nonce);
            var created = DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ss.fffZ");
            byte[] digest;
            using (var sha = SHA1.Create())
                digest = sha.ComputeHash(nonce.Concat(Encoding.UTF8.GetBytes(created + credential.Password)).ToArray());
            return "<s:Header><Security s:mustUnderstand=\"1\" xmlns=\"" + Wsse + "\"><UsernameToken>" +
                   "<Username>" + SecurityElement.Escape(credential.UserName) + "</Username>" +
                   "<Password Type=\"" + Digest + "\">" + Convert.ToBase64String(digest) + "</Password>" +
                   "<Nonce EncodingType=\"" + Base64 + "\">" + Convert.ToBase64String(nonce) + "</Nonce>" +
                   "<Created xmlns=\"" + Wsu + "\">" + created + "</Created></UsernameToken></Security></s:Header>";
        }
    }
}

namespace utils
{
    /// <summary>
    /// Bridges the library's observables to callbacks and tasks.
    /// </summary>
    public static class Apm
    {
        public static IDisposable Subscribe<T>(IObservable<T> source, Action<T> onNext, Action<Exception> onError) =>
            source.Subscribe(onNext, onError);

        /// <summary>First value as a task; cancelling the token stops the call.</summary>
        public static Task<T> StartAsTask<T>(this IObservable<T> source, CancellationToken ct) =>
            source.Take(1).ToTask(ct);
    }

    public static class ErrorEx
    {
        /// <summary>The single error inside an AggregateException, else the error itself.</summary>
        public static Exception CorrectError(this Exception error) =>
            error is AggregateException a && a.InnerExceptions.Count == 1 ? CorrectError(a.InnerException) : error;
    }
}
