// Stand-in for the ONVIF client libraries (odm.core, odm.onvif, onvif.services, onvif.utils,
// utils), which no registry here serves. Only what 011 DiscoveryManager calls, done for real:
// this file is the WS-Discovery probe (UDP multicast to 239.255.255.250:3702, ProbeMatches read
// for endpoint reference, scopes and XAddrs).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reactive.Disposables;
using System.Reactive.Subjects;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;

namespace odm.core
{
    public class NvtIdentity
    {
        public string endpointReference { get; set; }
        public Uri[] scopes { get; set; }
        /// <summary>Device service addresses (XAddrs).</summary>
        public Uri[] uris { get; set; }
    }

    public interface INvtNode
    {
        NvtIdentity identity { get; }
    }

    public interface INvtManager
    {
        IObservable<INvtNode> Observe();
        IDisposable Discover(TimeSpan duration);
    }

    public class NvtManager : INvtManager
    {
        const string ProbeXml =
            "<?xml version=\"1.0\" encoding=\"UTF-8\"?>" +
            "<e:Envelope xmlns:e=\"http://www.w3.org/2003/05/soap-envelope\" xmlns:w=\"http://schemas.xmlsoap.org/ws/2004/08/addressing\" " +
            "xmlns:d=\"http://schemas.xmlsoap.org/ws/2005/04/discovery\" xmlns:dn=\"http://www.onvif.org/ver10/network/wsdl\">" +
            "<e:Header><w:MessageID>uuid:{0}</w:MessageID>" +
            "<w:To e:mustUnderstand=\"true\">urn:schemas-xmlsoap-org:ws:2005:04:discovery</w:To>" +
            "<w:Action e:mustUnderstand=\"true\">http://schemas.xmlsoap.org/ws/2005/04/discovery/Probe</w:Action></e:Header>" +
            "<e:Body><d:Probe><d:Types>dn:NetworkVideoTransmitter</d:Types></d:Probe></e:Body></e:Envelope>";

        static readonly IPEndPoint Multicast = new IPEndPoint(IPAddress.Parse("239.255.255.250"), 3702);

        readonly Subject<INvtNode> _found = new Subject<INvtNode>();

        /// <summary>Every device answering any probe of this manager.</summary>
        public IObservable<INvtNode> Observe() => _found;

        /// <summary>
        /// Sends one probe for network video transmitters and reports its matches until the
        /// duration ends or the result is disposed.
        /// </summary>
        public IDisposable Discover(TimeSpan duration)
        {
            var stop = new CancellationTokenSource(duration);
            var udp = new UdpClient(AddressFamily.InterNetwork);
            stop.Token.Register(udp.Close);
            var probe = Encoding.UTF8.GetBytes(string.Format(ProbeXml, Guid.NewGuid()));
            Task.Run(async () =>
            {
                // The probe ends when its socket is closed; a socket error ends it early.
                try
                {
                    await udp.SendAsync(probe, probe.Length, Multicast);
                    while (!stop.IsCancellationRequested)
                    {
                        var answer = await udp.ReceiveAsync();
                        foreach (var node in Parse(answer.Buffer))
                            _found.OnNext(node);
                    }
                }
                catch (Exception)
                {
                }
            });
            return Disposable.Create(stop.Cancel);
        }

        static IEnumerable<INvtNode> Parse(byte[] message)
        {
            XDocument doc;
            try
            {
                doc = XDocument.Parse(Encoding.UTF8.GetString(message));
            }
            catch (Exception)
            {
                yield break;
            }
            foreach (var match in doc.Descendants().Where(e => e.Name.LocalName == "ProbeMatch"))
            {
                yield return new NvtNode(new NvtIdentity
                {
                    endpointReference = match.Descendants().FirstOrDefault(e => e.Name.LocalName == "Address")?.Value.Trim(),
                    scopes = UriList(match, "Scopes"),
                    uris = UriList(match, "XAddrs")
                });
            }
        }

        static Uri[] UriList(XElement match, string name) =>
            (match.Elements().FirstOrDefault(e => e.Name.LocalName == name)?.Value ?? "")
            .Split(new[] { ' ', '\t', '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries)
            .Select(s => Uri.TryCreate(s, UriKind.Absolute, out var u) ? u : null)
            .Where(u => u != null)
            .ToArray();

        class NvtNode : INvtNode
        {
            public NvtNode(NvtIdentity identity)
            {
                this.identity = identity;
            }

            public NvtIdentity identity { get; }
        }
    }
}

namespace onvif.utils
{
    /// <summary>
    /// Reads ONVIF scopes such as "onvif://www.onvif.org/location/city/hall".
    /// </summary>
    public static class ScopeHelper
    {
        const string Prefix = "onvif://www.onvif.org/";

        public static string GetName(string[] scopes) => Get(scopes, "name");

        public static string GetLocation(string[] scopes) => Get(scopes, "location");

        /// <summary>Unescaped values of every scope of the kind, joined with "; ".</summary>
        static string Get(string[] scopes, string kind) =>
            string.Join("; ", (scopes ?? new string[0])
                .Where(s => s.StartsWith(Prefix + kind + "/", StringComparison.OrdinalIgnoreCase))
                .Select(s => Uri.UnescapeDataString(s.Substring(Prefix.Length + kind.Length + 1))));
    }
}
