using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Reactive.Linq;
using System.Text;
using System.Threading.Tasks;
using Ixnotro.Tests.Foundation;
using Updater;
using Xunit;

namespace Ixnotro.Tests.Updater
{
    public class UpdaterTests : IDisposable
    {
        private readonly HttpListener _listener = new HttpListener();
        private readonly string _base;
        private readonly byte[] _setup = Enumerable.Range(0, 256 * 1024).Select(i => (byte)(i * 7)).ToArray();

        private const string UpdateXml =
            "<Updates>" +
            "<Version version=\"2.5.0.0\" url=\"http://downloads.example/setup-2.5.msi\" size=\"48\" message=\"New player\\ncheck\" />" +
            "<Version64 version=\"2.5.0.0\" url=\"http://downloads.example/setup-2.5.msi\" size=\"48\" message=\"New player\\ncheck\" />" +
            "</Updates>";

        // An update server on loopback: the update description and a setup file; anything else is 404.
        public UpdaterTests()
        {
            _base = $"http://127.0.0.1:{TestDirs.FreePort()}/";
            _listener.Prefixes.Add(_base);
            _listener.Start();
            Task.Run(() =>
            {
                while (_listener.IsListening)
                {
                    HttpListenerContext ctx;
                    try { ctx = _listener.GetContext(); }
                    catch (Exception) { return; }
                    var path = ctx.Request.Url.AbsolutePath;
                    var body = path == "/upd/update.xml" ? Encoding.UTF8.GetBytes(UpdateXml)
                        : path == "/files/setup.msi" ? _setup
                        : null;
                    ctx.Response.StatusCode = body == null ? 404 : 200;
                    body = body ?? Encoding.UTF8.GetBytes("not found");
                    ctx.Response.ContentLength64 = body.Length;
                    try
                    {
                        ctx.Response.OutputStream.Write(body, 0, body.Length);
                        ctx.Response.Close();
                    }
                    catch (Exception) { }
                }
            });
        }

        public void Dispose() => _listener.Close();

        private Update Check(string postfix, Version current) =>
            new AutoUpdater(_base + "upd/", postfix).GetRemoteData(current).Timeout(TimeSpan.FromSeconds(20)).Wait();

        [Fact]
        public void UpdateIsOfferedOnlyWhenTheServedVersionIsNewer()
        {
            var update = Assert.IsType<RemoteUpdate>(Check("update.xml", new Version(2, 4, 0, 0)));
            Assert.Equal("2.5.0.0", update.Version);
            Assert.Equal("http://downloads.example/setup-2.5.msi", update.Url);
            Assert.Equal(48, update.Size);
            Assert.Equal("New player" + Environment.NewLine + "check", update.Message);

            Assert.Null(Check("update.xml", new Version(2, 5, 0, 0)));
            Assert.Null(Check("missing.xml", new Version(2, 4, 0, 0)));
        }

        [Fact]
        public void CheckThatEndsBeforeTheSubscriptionStillAnswers()
        {
            var check = new AutoUpdater(_base + "upd/", "missing.xml").GetRemoteData(new Version(2, 4, 0, 0));
            System.Threading.Thread.Sleep(2000);
            Assert.Null(check.Timeout(TimeSpan.FromSeconds(10)).Wait());
        }

        [Fact]
        public void SetupIsDownloadedIntoTempWithProgress()
        {
            var steps = UpdaterJob.StartUpdate(_base + "files/setup.msi").ToList().Timeout(TimeSpan.FromSeconds(30)).Wait();
            var path = steps.First().Path;
            try
            {
                Assert.All(steps, s => Assert.Equal(path, s.Path));
                Assert.StartsWith(Path.GetTempPath(), path);
                Assert.EndsWith(".tmp.msi", path);
                // Progress is only checked for range: WebClient reports it from pool threads, so steps arrive unordered.
                Assert.All(steps, s => Assert.InRange(s.Percent, 0, 100));
                Assert.Equal(_setup, File.ReadAllBytes(path));
            }
            finally
            {
                File.Delete(path);
                File.Delete(path.Substring(0, path.Length - ".msi".Length));
            }
        }

        [Fact]
        public void FailedDownloadIsReported()
        {
            var before = Directory.GetFiles(Path.GetTempPath(), "*.tmp.msi");
            try
            {
                var error = Assert.Throws<WebException>(() =>
                    UpdaterJob.StartUpdate(_base + "files/missing.msi").ToList().Timeout(TimeSpan.FromSeconds(30)).Wait());
                Assert.Equal(HttpStatusCode.NotFound, ((HttpWebResponse)error.Response).StatusCode);
            }
            finally
            {
                // The failed job leaves its empty temp files behind.
                foreach (var left in Directory.GetFiles(Path.GetTempPath(), "*.tmp.msi").Except(before))
                {
                    File.Delete(left);
                    File.Delete(left.Substring(0, left.Length - ".msi".Length));
                }
            }
        }
    }
}
