using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.ServiceProcess;
using System.Threading;
using Ixnotro.Common.Configs;
using Ixnotro.Common.Models;
using Ixnotro.Common.Types;
using Ixnotro.Core.Interfaces;
using Ixnotro.Core.Interfaces.Records;
using Ixnotro.Light.ValvoNia;
using Ixnotro.Player.IPC;
using Ixnotro.Service.IPC;
using Ixnotro.Service.Proxy;
using Ixnotro.Storage;
using Ixnotro.Storage.Configs;
using Ixnotro.Storage.DataBase;
using Ixnotro.Tests.Foundation;
using NotificationService.Contract;
using NotificationService.Proxy;
using Player.Contracts;
using Player.Interfaces;
using Xunit;

namespace Ixnotro.Tests.Service
{
    /// <summary>
    /// The core service as the Windows service starts it (030 StartCommon), in this process, with the
    /// client proxies of 009 and 060 talking to it over IPC. The IPC names are per brand, so every test
    /// of the running service shares one instance.
    /// </summary>
    public sealed class RunningService : IDisposable
    {
        public readonly string Root = TestDirs.New();
        public readonly Core.IxnotroService Service;
        public readonly NotificationService.NotifyService Notify;
        public readonly StorageManager Storage;
        private readonly List<IDisposable> _owned = new List<IDisposable>();

        public RunningService()
        {
            EnvironmentConfig.InitConfig(Root);
            var res = new ServiceResources.ServiceResources();
            var brandId = (int)res.ResourceDictionary["BrandId"];
            var sched = Own(new EventLoopScheduler());
            var ping = Own(new ServiceIpcPingServer(sched, brandId.ToString()));
            Notify = Own(new NotificationService.NotifyService(brandId));
            var licence = Own(new LicenseServiceManager(brandId));
            Storage = new StorageManager(sched, Notify, res);
            Own(Disposable.Create(Storage.Dispose));
            var connections = new HostConnectionDb(StorageEnvironmentConfig.ConnectionDatabaseName, StorageEnvironmentConfig.ConnectionDatabasePath);
            Service = new Core.IxnotroService(new Subject<SessionChangeReason>(), VersionPlatform.GetVersion(),
                licence, Notify, res, connections, Storage, sched, ping);
            Own(Service);
            Own(Service.Run());
        }

        public T Own<T>(T disposable) where T : IDisposable
        {
            _owned.Add(disposable);
            return disposable;
        }

        public void Dispose()
        {
            Service.PrepareShutdown().Timeout(TimeSpan.FromSeconds(10)).Wait();
            // Last made goes first: the proxies, then the service, storage and the IPC servers.
            for (var i = _owned.Count - 1; i >= 0; i--)
                _owned[i].Dispose();
        }
    }

    public class ServiceCoreTests : IClassFixture<RunningService>
    {
        private const int BrandId = 27;
        private readonly RunningService _svc;

        public ServiceCoreTests(RunningService svc)
        {
            _svc = svc;
            // The proxies take the creating thread's context for their IPC clients.
            SynchronizationContext.SetSynchronizationContext(new SynchronizationContext());
        }

        /// <summary>Repeats the request until the answer is there: IPC pipes open some time after their owners.</summary>
        private static void Until(Func<bool> done, Action ask, int seconds, Func<string> state = null)
        {
            var end = DateTime.UtcNow.AddSeconds(seconds);
            while (!done())
            {
                Assert.True(DateTime.UtcNow < end, "timed out " + state?.Invoke());
                ask?.Invoke();
                Thread.Sleep(300);
            }
        }

        [Fact]
        public void ProxiesGetServiceReadyTheUiPasswordAndNotifications()
        {
            var ping = _svc.Own(new PingProxy("Brightlane", BrandId));
            _svc.Own(ping.Run());
            var ready = false;
            _svc.Own(ping.ObserveServiceReady.Subscribe(_ => ready = true));
            Until(() => ready, ping.RequestServiceStatus, 30);

            // Disposed at the end: every proxy in the process reads the same pipes.
            using var proxy = new IxnotroServiceProxy(BrandId);
            var password = 0U;
            _svc.Own(proxy.ObserveUiPassword.Subscribe(p => password = p));
            ((IServiceLorvetiaEngine)_svc.Service.GetEngine()).SetUiPassword(5);
            Until(() => password == 5, proxy.RequestUiPassword, 20);
            // The global settings page opens on the stored global config.
            var global = proxy.GetEngine().GetGlobalConfig().Take(1).Timeout(TimeSpan.FromSeconds(20)).Wait();
            var stored = _svc.Service.GetEngine().GetGlobalConfig().Wait();
            Assert.Equal((5U, stored.LocationName, stored.Version), (global.Pass, global.LocationName, global.Version));

            var when = new DateTime(2024, 1, 2, 3, 4, 5, DateTimeKind.Utc);
            NotifyModel[] got = null;
            _svc.Own(((NotifyServiceProxy)proxy.GetNotifyService()).ObserveNotifications.Subscribe(n => got = n));
            // The cloud side may clear the wrong-time notification while it fails to reach the cloud.
            Until(() => got != null && got.OfType<InvalidTimeNotifyModel>().Any(n => n.ServerTime == when),
                () => _svc.Notify.AddNotification(new InvalidTimeNotifyModel(when)), 20);
        }

        [Theory, InlineData(true), InlineData(false)]
        public void ChannelCreatedThroughTheProxyReportsItsPlayersStateAndModelAndIsDeletedWithConfigAndMediaIfAsked(bool deleteMedia)
        {
            using var proxy = new IxnotroServiceProxy(BrandId);
            var eng = proxy.GetEngine();
            IVideoChannel[] channels = null;
            _svc.Own(eng.ObserveCollectionChanged.Subscribe(c => channels = c));
            Until(() => channels != null, eng.RequestInitialize, 20);

            var id = Guid.NewGuid().ToString();
            eng.CreateNewChannel(new CoreChannelConfigModelIpc
            {
                Id = id, Name = "Cam X", CameraTypes = CameraTypes.Manual, Permissions = 33554432,
                Playback = new ManualPlaybackConfigIpc { StreamUri = "rtsp://127.0.0.1:8554/x", Credential = new Credentials("", "") },
                Analytics = new AnalyticsConfigModelIpc()
            });
            Until(() => channels.Any(c => c.Id.Value == id), null, 20);
            Assert.True(File.Exists(Path.Combine(_svc.Root, "Configs", "CoreConfig", id, "Config.xml")));

            // The player is a WPF program that does not run here: the test takes its side of the pipes.
            using var player = new ServiceHost(_svc.Own(new EventLoopScheduler()), id);
            var chan = channels.Single(c => c.Id.Value == id);
            ChannelStates state = null;
            _svc.Own(chan.ObservePlayerState.Subscribe(s => state = s));
            Until(() => state?.State.State == EVideoState.PasswordRequest,
                () => player.SetChannelState(new VideoStateModel { State = EVideoState.PasswordRequest, Note = "from player" }), 20);
            Assert.Equal("from player", state.State.Note);
            Assert.Equal(id, state.Id.Value);

            // Once started, the player answers the service's requests for its analytics model: its rules
            // reach the channel's database, and the recent events panel gets the model through the proxy.
            using var ping = new ChannelIpcPingClient(_svc.Own(new EventLoopScheduler()), id);
            ping.SendPPPing(true);
            player.ReturnAnalyticsModel(new AnalyticsModel
            {
                TripWires = new[] { new TripWireModel { Guid = Guid.NewGuid(), Name = "door" } }, SpeedWires = new SpeedWireModel[0], RuleRegions = new RegionModel[0]
            });
            player.SendRequestInit(true);
            Until(() => _svc.Storage.GetStoredRules(id).Wait().Any(r => r.Name == "door"), null, 20, () => "no rules stored");
            Assert.Equal("door", chan.ReturnAnalyticsModel().Take(1).Timeout(TimeSpan.FromSeconds(20)).Wait().TripWires.Single().Name);

            // Its player is gone, so the channel does not hold the service's stop up.
            Assert.True(_svc.Service.PrepareShutdown().Timeout(TimeSpan.FromSeconds(10)).Wait());

            var snapshots = Path.Combine(_svc.Root, "Data", "StorageData", "Snapshot", id);
            Directory.CreateDirectory(snapshots);
            File.WriteAllBytes(Path.Combine(snapshots, "snap.jpg"), new byte[] { 0xFF, 0xD8 });
            eng.DeleteVideoChannel(id, deleteMedia);
            Until(() => channels.All(c => c.Id.Value != id), null, 20, () => "still listed");
            // Core config, storage config and database go; the media folders go only when asked.
            Func<string[]> left = () => Directory.GetFileSystemEntries(_svc.Root, "*", SearchOption.AllDirectories).Where(e => e.Contains(id)).ToArray();
            Until(() => left().All(e => !deleteMedia && e.StartsWith(snapshots)), null, 20, () => "left: " + string.Join(", ", left()));
            Thread.Sleep(2000);
            Assert.Equal(!deleteMedia, File.Exists(Path.Combine(snapshots, "snap.jpg")));

        }
    }
}
