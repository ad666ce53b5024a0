using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reactive.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using DiscoveryManagerContract;
using DiscoveryManagerProxy;
using Garlebex.NetworkUtilities;
using Ixnotro.Tests.Foundation;
using SellaVel.NetworkAddress;
using Xunit;

namespace Ixnotro.Tests.Player
{
    public class DiscoveryTests
    {
        public class OnvifProbe : MarshalByRefObject
        {
            public string StreamUri(int port)
            {
                using var factory = new DiscoveryFactory();
                var manager = factory.CreateOnvifManager(new OnvifCredentials { UserName = "admin", Password = "pw" });
                return manager.GetType().FullName + "|" + manager
                    .ObserveStreamUri(new[] { new Uri($"http://127.0.0.1:{port}/onvif/device_service") }, "profile1", null)
                    .Take(1).Timeout(TimeSpan.FromSeconds(20)).Wait().Uri;
            }
        }

        // A camera on loopback answering the two ONVIF calls the media lookup makes.
        private static void Camera(HttpListener listener, int port)
        {
            Task.Run(() =>
            {
                while (listener.IsListening)
                {
                    var ctx = listener.GetContext();
                    var body = new StreamReader(ctx.Request.InputStream).ReadToEnd();
                    var reply = body.Contains("GetCapabilities")
                        ? $"<tds:GetCapabilitiesResponse><tds:Capabilities><tt:Media><tt:XAddr>http://127.0.0.1:{port}/onvif/media_service</tt:XAddr></tt:Media></tds:Capabilities></tds:GetCapabilitiesResponse>"
                        : "<trt:GetStreamUriResponse><trt:MediaUri><tt:Uri>rtsp://127.0.0.1:8554/profile1</tt:Uri><tt:InvalidAfterConnect>false</tt:InvalidAfterConnect><tt:InvalidAfterReboot>false</tt:InvalidAfterReboot><tt:Timeout>PT60S</tt:Timeout></trt:MediaUri></trt:GetStreamUriResponse>";
                    var xml = "<s:Envelope xmlns:s=\"http://www.w3.org/2003/05/soap-envelope\" xmlns:tds=\"http://www.onvif.org/ver10/device/wsdl\" xmlns:trt=\"http://www.onvif.org/ver10/media/wsdl\" xmlns:tt=\"http://www.onvif.org/ver10/schema\"><s:Body>" + reply + "</s:Body></s:Envelope>";
                    var bytes = Encoding.UTF8.GetBytes(xml);
                    ctx.Response.ContentType = "application/soap+xml";
                    ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
                    ctx.Response.Close();
                }
            });
        }

        [Fact]
        public void FactoryHandsOutOnvifManagerThatResolvesStreamUri()
        {
            var port = TestDirs.FreePort();
            using var listener = new HttpListener();
            listener.Prefixes.Add($"http://127.0.0.1:{port}/");
            listener.Start();
            Camera(listener, port);

            var result = BinDomain.Run((OnvifProbe p) => p.StreamUri(port)).Split('|');

            Assert.Equal("DiscoveryManager.OnvifManager", result[0]);
            Assert.Equal("rtsp://127.0.0.1:8554/profile1", result[1]);
        }

        [Fact]
        public void CheckUriAnswersForOpenPortAndFailsForClosedOne()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            Task.Run(() =>
            {
                using var client = listener.AcceptTcpClient();
                var stream = client.GetStream();
                stream.Read(new byte[4096], 0, 4096);
                var ok = Encoding.ASCII.GetBytes("RTSP/1.0 200 OK\r\nCSeq: 1\r\n\r\n");
                stream.Write(ok, 0, ok.Length);
                Thread.Sleep(500);
            });
            var uri = new Uri($"rtsp://127.0.0.1:{port}/live");

            Assert.True(VideoStreamHelper.CheckUri(uri, null, null, CancellationToken.None));
            listener.Stop();
            Assert.False(VideoStreamHelper.CheckUri(uri, null, null, CancellationToken.None));
        }

        [Fact]
        public void AddressRangesForCameraSearch()
        {
            var range = IPAddressRange.Parse("192.168.1.100-192.168.1.200");
            Assert.True(range.IsIn(IPAddress.Parse("192.168.1.150")));
            Assert.False(range.IsIn(IPAddress.Parse("192.168.1.201")));
            Assert.Throws<ArgumentException>(() => IPAddressRange.Parse("10.0.0.9-10.0.0.1"));

            var net = IPNetworkAddress.Parse("192.168.5.*");
            Assert.Equal("255.255.255.0", net.Mask.ToString());
            Assert.Equal("192.168.5.255", net.Broadcast.ToString());
        }
    }
}
