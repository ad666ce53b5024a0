using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Text;
using System.Threading;
using CloudServer;
using Ixnotro.Common.Configs;
using Ixnotro.Common.Models;
using Ixnotro.Common.Records;
using Ixnotro.Common.Types;
using Ixnotro.Communication.Config;
using Ixnotro.Communication.Core.Messages;
using Ixnotro.Communication.Core.Messages.MessagesQueues;
using Ixnotro.Communication.Core.Models;
using Ixnotro.Communication.Rest;
using Ixnotro.Storage.Interfaces.Types;
using Ixnotro.Tests.Fakes;
using Ixnotro.Tests.Foundation;
using ValvoNia.Interfaces.Types;
using Xunit;

namespace Ixnotro.Tests.Cloud
{
    public class CloudTests
    {
        private static readonly TimeSpan Wait = TimeSpan.FromSeconds(30);

        private static void Until(Func<bool> done, int seconds, string what)
        {
            var end = DateTime.UtcNow.AddSeconds(seconds);
            while (!done())
            {
                Assert.True(DateTime.UtcNow < end, what);
                Thread.Sleep(200);
            }
        }

        /// <summary>A location with one channel, run by CommunicationManager against the local cloud stand-in.</summary>
        private sealed class Location : IDisposable
        {
            public readonly LocalCloudServer Server;
            public readonly FakeVideoChannel Channel = new FakeVideoChannel();
            public readonly FakeEngine Engine;
            public readonly FakeStorageService Storage = new FakeStorageService();
            public readonly CommunicationManager Manager;
            private readonly IDisposable _run;

            public Location(string email, params (int cmd, string[] prms)[] commands)
            {
                // Mono: the zone must be one TZConvert knows.
                Environment.SetEnvironmentVariable("TZ", "UTC");
                TimeZoneInfo.ClearCachedData();
                EnvironmentConfig.InitConfig(TestDirs.New());
                Server = new LocalCloudServer(TestDirs.FreePort(), commands)
                    { EventTypes = new[] { 1, 3 }, UiPassword = 1234, LocationPermissions = 77, ChannelPermission = 5 };
                Server.Start();
                Engine = new FakeEngine(Channel);
                Manager = new CommunicationManager(Engine, "TestBrand", new FakeHardwareInfo(), Storage, new FakeConnectionDb(), new FakeNotifications());
                _run = Manager.Run(new VersionPlatform(OsType.Windows, Platform.x64, new Version(1, 2, 3)), Server.BaseAddress,
                    new BehaviorSubject<LightLicense>(new LightLicense("lic1", "user", email, LicenseLightStates.Active)));
            }

            public string CloudId => Channel.Id.Value + "_lic1";

            public CloudRequest Await(string path, Func<CloudRequest, bool> match = null, int seconds = 30)
            {
                CloudRequest found = null;
                Until(() => (found = Server.RequestsTo(path).FirstOrDefault(match ?? (_ => true))) != null, seconds, "no request to " + path);
                return found;
            }

            /// <summary>Once the event types the server allows are in, the channel's data flows.</summary>
            public void AwaitChannelReady()
            {
                Await("api/v1/channel/init");
                Await("api/v1/event/types");
                Thread.Sleep(2000);
            }

            public void PushEvent(EventTypeModels type, DateTime time) => Storage.Events.OnNext(new StorageEventsPack(Channel.Id,
                new CommonCounter[0], new TypedCounter[0], new[] { new StorageEventModel { EventType = type, EventTime = time } }));

            public void Dispose()
            {
                _run.Dispose();
                Server.Dispose();
            }
        }

        [Fact]
        public void LocationSyncsPostsChannelDataAndPingCommandsReachTheEngine()
        {
            using var loc = new Location("a@b.c", (50, new string[0]), (20, new string[0]), (130, new string[0]), (90, new string[0]));
            loc.Manager.ObservePing.FirstAsync().Timeout(TimeSpan.FromSeconds(40)).Wait();
            loc.Manager.ObserveIsOnline.Where(o => o).FirstAsync().Timeout(Wait).Wait();
            var paths = loc.Server.Requests.Select(r => r.Path).ToList();
            Assert.Equal("api/v2/location/init", paths[0]);
            Assert.Contains("\"ver\":\"1.2.3\"", loc.Server.Requests[0].Body);
            Assert.InRange(paths.IndexOf("api/v2/location/sync_channels"), 1, paths.IndexOf("api/v1/location/ping"));
            Assert.Contains(loc.CloudId, loc.Await("api/v2/location/sync_channels").Body);

            var permission = Assert.Single(loc.Engine.Called<StringValueRecord<int>[]>("SetPermissions").Timeout(Wait).Wait());
            Assert.Equal((loc.Channel.Id.Value, 5), (permission.Name, permission.Value));
            Assert.Equal(77u, loc.Engine.Called<uint>("SetLocationPermissions").Timeout(Wait).Wait());
            Assert.Equal(1234u, loc.Engine.Called<uint>("SetUiPassword").Timeout(Wait).Wait());

            loc.AwaitChannelReady();
            loc.PushEvent(EventTypeModels.TripwireCrossed, DateTime.UtcNow);
            loc.Channel.Histograms.OnNext(new[]
            {
                new HistogramModelData
                {
                    RuleId = Guid.NewGuid(), TypedHistograms = new TypedHistogramModel[0],
                    CommonHistogram = new TypedHistogramModel { LifetimeHist = new[] { 4 }, CounterHist = new[] { 2.0 } }
                }
            });
            loc.Channel.Heatmaps.OnNext(new HeatMapModel { Width = 1, Height = 1, Cells = new[] { 0.5 } });
            var eventTime = DateTime.UtcNow.ToString("o");
            loc.Server.AddCommand(10, loc.CloudId);
            loc.Server.AddCommand(40, loc.CloudId, "7", eventTime);
            loc.Server.AddCommand(30);
            loc.Server.AddCommand(120);

            Assert.Contains("\"lifetime_data\":[4]", loc.Await("api/v1/histogram", r => r.Body.Contains(loc.CloudId)).Body);
            Assert.Contains("\"heatmap_data\":[0.5]", loc.Await("api/v1/heatmap", r => r.Body.Contains(loc.CloudId)).Body);
            Assert.Contains("\"event_type\":1", loc.Await("api/v2/event", r => r.Body.Contains(loc.CloudId)).Body);

            var live = loc.Await("api/v1/snapshot");
            Assert.Equal(loc.CloudId, live.Headers["X-Channel"]);
            Assert.Equal(loc.Channel.LiveSnapshot, live.RawBody);

            var stored = loc.Await("api/v1/event/snapshot");
            Assert.Equal((loc.CloudId, "7", eventTime), (stored.Headers["X-Channel"], stored.Headers["X-Snapshot"], stored.Headers["X-EventTime"]));
            Assert.Equal(loc.Storage.StoredSnapshot, stored.RawBody);

            Assert.Equal("PK", Encoding.ASCII.GetString(loc.Await("api/v1/location/logs").RawBody, 0, 2));
            loc.Engine.Called<object>("LogOut").Timeout(Wait).Wait();
        }

        [Fact]
        public void EventsSentWhileTheServerIsDownAreCachedOnDiskAndSentWhenItIsBack()
        {
            using var loc = new Location("a@b.c", (50, new string[0]));
            loc.AwaitChannelReady();
            loc.PushEvent(EventTypeModels.TripwireCrossed, DateTime.UtcNow);
            loc.Await("api/v2/event", r => r.Body.Contains(loc.CloudId));

            loc.Server.Stop();
            loc.PushEvent(EventTypeModels.RegionJoin, DateTime.UtcNow);
            var cacheDir = Path.Combine(IxnotroCommunicationEnvironmentConfig.LorvetiaCommunicationsCacheDir, loc.Channel.Id.Value);
            bool Cached() => Directory.Exists(cacheDir) && Directory.GetFiles(cacheDir, "*.mst").Any();
            Until(Cached, 30, "nothing cached in " + cacheDir);

            loc.Server.Start();
            var resent = loc.Await("api/v2/cache_event", r => r.Body.Contains(loc.CloudId), 150);
            Assert.Contains("\"event_type\":3", resent.Body);
            Assert.DoesNotContain(loc.Server.RequestsTo("api/v2/event"), r => r.Body.Contains("\"event_type\":3"));
            Until(() => !Cached(), 10, "the sent event stays cached");
        }

        [Fact]
        public void WithoutAnEmailInTheLicenceNoRequestIsMade()
        {
            using var loc = new Location(null);
            Thread.Sleep(8000);
            Assert.Empty(loc.Server.Requests);
        }

        [Fact]
        public void AFaceEventOfAgeZeroIsSentInTheFirstAgeBand()
        {
            var face = new StorageEventModel { EventType = EventTypeModels.TripwireCrossed, Origin = OriginsModels.Face, Gender = GenderModels.Male, Age = 0, EventTime = DateTime.UtcNow };
            var req = EventModelsCollectionEx.Convert(new StorageEventsPack(null, new CommonCounter[0], new TypedCounter[0], new[] { face }), "cloud", _ => null);
            Assert.NotNull(req);
            // Male in byte 1, the first age band's flag in byte 2.
            Assert.Equal(BitConverter.ToInt32(new byte[] { 0, 1, 1, 0 }, 0), Assert.Single(req.events).event_suborigin);
        }

        [Fact]
        public void ARenameRepeatedWhileTheSameOneIsQueuedStaysQueued()
        {
            using var queue = new SingleUniqueQueue(new HttpClient(), 10, new ResponseCodes[0]);
            var rename = new RequestCameraRename { channel_id = "c1", name = "Gate" };
            queue.SendMessage(new MessageRenameCamera(rename, "http://localhost/", new Dictionary<string, string>()));
            queue.SendMessage(new MessageRenameCamera(rename, "http://localhost/", new Dictionary<string, string>()));
            Assert.Equal(1, queue.Count);
        }
    }
}
