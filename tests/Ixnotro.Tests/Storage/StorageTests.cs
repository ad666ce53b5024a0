using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading;
using Ixnotro.Common.Configs;
using Ixnotro.Common.Models;
using Ixnotro.Common.Types;
using Ixnotro.Core.Interfaces;
using Ixnotro.Storage;
using Ixnotro.Storage.Configs;
using Ixnotro.Storage.Interfaces.Types;
using Ixnotro.Storage.Proxy;
using Ixnotro.Tests.Fakes;
using Ixnotro.Tests.Foundation;
using LiteDB;
using UtilsCommon;
using Xunit;

namespace Ixnotro.Tests.Storage
{
    public class StorageTests
    {
        private static T Next<T>(IObservable<T> o, string what, int seconds = 30) =>
            o.Take(1).Timeout(TimeSpan.FromSeconds(seconds), Observable.Throw<T>(new TimeoutException("no answer: " + what))).Wait();

        private static void Until(Func<bool> done, int seconds)
        {
            var end = DateTime.UtcNow.AddSeconds(seconds);
            while (!done())
            {
                Assert.True(DateTime.UtcNow < end, "timed out");
                Thread.Sleep(200);
            }
        }

        /// <summary>Whole seconds a little ahead: later than any file the test writes, exact after the database's ms precision.</summary>
        private static DateTime Ahead() => new DateTime(DateTime.UtcNow.Ticks / TimeSpan.TicksPerSecond * TimeSpan.TicksPerSecond, DateTimeKind.Utc).AddSeconds(10);

        private sealed class Running : IDisposable
        {
            public readonly ServiceResources.ServiceResources Resources = new ServiceResources.ServiceResources();
            public readonly StorageManager Storage;
            public readonly StorageConfigModel Conf;
            public readonly string Db;
            private readonly IDisposable _run;
            private bool _disposed;

            /// <summary>Starts storage on the channel as the service does and waits for the channel's database.</summary>
            public Running(FakeVideoChannel chan)
            {
                Storage = new StorageManager(new EventLoopScheduler(), new FakeNotifications(), Resources);
                _run = Storage.Run(new BehaviorSubject<IVideoChannel[]>(new IVideoChannel[] { chan })).Subscribe();
                using (var conf = StorageConfigManager.Get())
                    Conf = Next(conf.ObserveConfig, "storage config").Current;
                Db = Path.Combine(Conf.DataBasePath, chan.Id.Value, "Database.db");
                StorageConfigManager.GetRecordingsPath(Conf, chan.Id.Value); // the recorder's folder, which the recycler watches
                Until(() => File.Exists(Db), 20);
                Thread.Sleep(1500); // the channel's events are hot: let the store subscribe first
            }

            public void Dispose()
            {
                if (_disposed) return;
                _disposed = true;
                _run.Dispose();
                Storage.Dispose();
            }
        }

        [Fact]
        public void EngineEventsAreStoredPerChannelAndAnsweredOverIpcByTimeAndType()
        {
            EnvironmentConfig.InitConfig(TestDirs.New());
            var ruleId = Guid.NewGuid();
            var chan = new FakeVideoChannel(new AnalyticsModel
            {
                TripWires = new[] { new TripWireModel { Guid = ruleId, Name = "door" } }, SpeedWires = new SpeedWireModel[0], RuleRegions = new RegionModel[0]
            });
            var id = chan.Id.Value;
            using var running = new Running(chan);
            var stored = running.Storage.ObserveStorageSnapshot.Replay();
            using var connect = stored.Connect();

            var jpg = new byte[] { 0xFF, 0xD8, 1, 2, 3 };
            File.WriteAllBytes(Path.Combine(StorageConfigManager.GetSnapshotPath(running.Conf, id), "snapA.jpg"), jpg);
            var t0 = Ahead();
            var door = new RuleModel { Id = ruleId, Name = "door", RuleType = RuleTypesModels.Tripwire };
            chan.Events.OnNext(new EventModelsCollection(new[]
                {
                    new EventModel { EventName = "e1", EventType = EventTypeModels.TripwireCrossed, EventTime = t0, Rule = door },
                    new EventModel { EventName = "e2", EventType = EventTypeModels.RegionJoin, EventTime = t0.AddSeconds(1) },
                    new EventModel { EventName = "e3", EventType = EventTypeModels.Loitering, EventTime = t0.AddSeconds(2), Rule = door },
                },
                new CommonCounter[0], new TypedCounter[0], t0.AddSeconds(-1), "snapA", "", "rec1", "/rec"));
            var all = new StatisticsFiltersModel { From = t0.AddMinutes(-1), To = t0.AddMinutes(1) };
            Until(() => Next(running.Storage.GetEvents(id, all), "stored events").Length == 3, 20);

            using var proxy = new StorageProviderProxy((int)running.Resources.ResourceDictionary["BrandId"]);
            Next(running.Storage.ObserveReady.Where(r => r), "storage IPC server");
            Next(proxy.ObserveReady.Where(r => r), "proxy");

            var events = Next(proxy.GetEvents(id, all), "events");
            Assert.Equal(new[] { t0.AddSeconds(2), t0.AddSeconds(1), t0 }, events.Select(e => e.EventTime));
            Assert.Equal(new[] { EventTypeModels.Loitering, EventTypeModels.RegionJoin, EventTypeModels.TripwireCrossed }, events.Select(e => e.EventType).ToArray());
            Assert.Equal(new[] { "door", null, "door" }, events.Select(e => e.Rule?.Name));
            Assert.All(events, e =>
            {
                Assert.Equal(MimeType.Image, e.Snapshot.MType);
                Assert.Equal("snapA", e.Snapshot.FileName);
                Assert.Equal("jpg", e.Snapshot.FileExtension);
                Assert.Equal("snapA".GetCRC(), e.Snapshot.Index);
                Assert.Equal("rec1", e.Recording.FileName);
                Assert.Equal("avi", e.Recording.FileExtension);
            });

            var later = Next(proxy.GetEvents(id, new StatisticsFiltersModel { From = t0.AddSeconds(0.5), To = t0.AddMinutes(1) }), "events by time");
            Assert.Equal(new[] { EventTypeModels.Loitering, EventTypeModels.RegionJoin }, later.Select(e => e.EventType).ToArray());
            // The snapshot and recording were made before the window starts; the events keep their links.
            Assert.All(later, e => Assert.Equal(("snapA", "rec1"), (e.Snapshot.FileName, e.Recording.FileName)));

            var doorCrossed = Next(proxy.GetEvents(id, new StatisticsFiltersModel
            {
                From = all.From, To = all.To, SourceData = new Dictionary<Guid, int[]> { [ruleId] = new[] { (int)EventTypeModels.TripwireCrossed } }
            }), "events by rule and type");
            Assert.Equal(t0, Assert.Single(doorCrossed).EventTime);
            Assert.Empty(Next(proxy.GetEvents(id, new StatisticsFiltersModel
            {
                From = all.From, To = all.To, SourceData = new Dictionary<Guid, int[]> { [ruleId] = new int[0], [Guid.Empty] = new int[0] }
            }), "events by empty types"));

            var recording = Assert.Single(Next(proxy.GetRecordings(id, all), "recordings"));
            Assert.Equal(("rec1", MimeType.Video, t0.AddSeconds(-1)), (recording.FileName, recording.MType, recording.Time));
            var rule = Assert.Single(Next(proxy.GetStoredRules(id), "rules"));
            Assert.Equal((ruleId, "door", RuleTypesModels.Tripwire), (rule.Id, rule.Name, rule.RuleType));

            proxy.RequestStoredSnapshot(id, events[0].Snapshot.Index, "ci", "ct", events[0].Snapshot.Time);
            var snapshot = Next(stored.Where(s => s?.CloudIndex == "ci"), "stored snapshot");
            Assert.Equal(chan.Id, snapshot.ChannelId);
            Assert.Equal(jpg, snapshot.Value);

            running.Dispose(); // closes the database file
            using var file = new LiteDatabase($"Filename={running.Db};ReadOnly=true");
            Assert.Equal(3, file.GetCollection("Events").Count());
            Assert.Equal("snapA", file.GetCollection("Snapshots").FindById("snapA".GetCRC())["FileName"].AsString);
        }

        [Fact]
        public void ARemovedRuleKeepsItsRemovalTimeWhenLaterRuleSetsComeWithoutIt()
        {
            EnvironmentConfig.InitConfig(TestDirs.New());
            var ruleId = Guid.NewGuid();
            var analytics = new AnalyticsModel
            {
                TripWires = new[] { new TripWireModel { Guid = ruleId, Name = "door" } }, SpeedWires = new SpeedWireModel[0], RuleRegions = new RegionModel[0]
            };
            var chan = new FakeVideoChannel(analytics);
            RuleModel Door(Running r) => Assert.Single(Next(r.Storage.GetStoredRules(chan.Id.Value), "rules"));
            using (var running = new Running(chan))
                Assert.Null(Door(running).Removed);

            // Each start stores the channel's current rule set, which no longer has the rule.
            analytics.TripWires = new TripWireModel[0];
            DateTime? removed;
            using (var running = new Running(chan))
                removed = Door(running).Removed;
            Assert.NotNull(removed);
            Thread.Sleep(1100);
            using (var running = new Running(chan))
                Assert.Equal(removed, Door(running).Removed);
        }

        [Fact]
        public void OverTheQuotaTheOldestSnapshotsAndTheirRowsGo()
        {
            EnvironmentConfig.InitConfig(TestDirs.New());
            var chan = new FakeVideoChannel(new AnalyticsModel { TripWires = new TripWireModel[0], SpeedWires = new SpeedWireModel[0], RuleRegions = new RegionModel[0] });
            var id = chan.Id.Value;
            using var running = new Running(chan);
            var snapDir = StorageConfigManager.GetSnapshotPath(running.Conf, id);
            var t0 = Ahead();
            for (var i = 0; i < 7; i++)
            {
                File.WriteAllBytes(Path.Combine(snapDir, $"s{i}.jpg"), new byte[2 << 20]);
                chan.Events.OnNext(new EventModelsCollection(
                    new[] { new EventModel { EventType = EventTypeModels.RegionJoin, EventTime = t0.AddSeconds(i) } },
                    new CommonCounter[0], new TypedCounter[0], t0, $"s{i}", "", "", ""));
                Thread.Sleep(50);
            }
            var all = new StatisticsFiltersModel { From = t0.AddMinutes(-1), To = t0.AddMinutes(1) };
            string[] Linked() => Next(running.Storage.GetEvents(id, all), "stored events").Select(e => e.Snapshot?.FileName).Where(n => n != null).OrderBy(n => n).ToArray();
            Until(() => Linked().Length == 7, 20);

            // 14 MiB is far under the default quota: a check (every 6 s) leaves everything.
            Thread.Sleep(7000);
            Assert.Equal(7, Directory.GetFiles(snapDir).Length);

            // Over 13 MB the recycler frees 14 + 10 - 13 = 11 MiB from the oldest: 5 files of 2 MiB.
            using (var chanConf = ChannelStorageConfigManager.Get(id, running.Resources))
                chanConf.SetSnapshotArchiveSize(13);
            Until(() => Directory.GetFiles(snapDir).Length < 7, 30);
            Assert.Equal(new[] { "s5.jpg", "s6.jpg" }, Directory.GetFiles(snapDir).Select(Path.GetFileName).OrderBy(n => n));
            Until(() => Linked().Length == 2, 10);
            Assert.Equal(new[] { "s5", "s6" }, Linked());
            Assert.Equal(7, Next(running.Storage.GetEvents(id, all), "stored events").Length);
        }

        [Fact]
        public void MediaRemovalIsStoredOverAStorageConfigWithBothSlotsEmpty()
        {
            EnvironmentConfig.InitConfig(TestDirs.New());
            var id = Guid.NewGuid().ToString();
            Directory.CreateDirectory(ChannelStorageConfigManager.Directory(id));
            File.WriteAllText(Path.Combine(ChannelStorageConfigManager.Directory(id), "StorageConfig.xml"), "<ChannelStorageConfig />");
            using (var chanConf = ChannelStorageConfigManager.Get(id, new ServiceResources.ServiceResources()))
                Assert.True(Next(chanConf.SetMediaRemoval(true), "media removal"));
            Assert.True(ChannelStorageConfigManager.RemovesMediaOnDelete(id));
        }

        [Fact]
        public void ARecentRecordingLeavesOlderEventsWhoseSnapshotsRemain()
        {
            EnvironmentConfig.InitConfig(TestDirs.New());
            var chan = new FakeVideoChannel(new AnalyticsModel { TripWires = new TripWireModel[0], SpeedWires = new SpeedWireModel[0], RuleRegions = new RegionModel[0] });
            var id = chan.Id.Value;
            using var running = new Running(chan);
            var snapDir = StorageConfigManager.GetSnapshotPath(running.Conf, id);
            var t0 = new DateTime(DateTime.UtcNow.AddHours(-1).Ticks / TimeSpan.TicksPerSecond * TimeSpan.TicksPerSecond, DateTimeKind.Utc);
            // The first event is older than every kept file; the other three keep their snapshots, made an hour ago.
            for (var i = 0; i < 4; i++)
            {
                var snap = i == 0 ? "" : $"s{i}";
                if (i > 0)
                {
                    var file = Path.Combine(snapDir, snap + ".jpg");
                    File.WriteAllBytes(file, new byte[] { 0xFF, 0xD8 });
                    File.SetCreationTimeUtc(file, t0);
                    File.SetLastWriteTimeUtc(file, t0); // Mono takes the creation time from the write time
                }
                chan.Events.OnNext(new EventModelsCollection(
                    new[] { new EventModel { EventType = EventTypeModels.RegionJoin, EventTime = t0.AddMinutes(i == 0 ? -10 : i) } },
                    new CommonCounter[0], new TypedCounter[0], t0, snap, "", "", ""));
                Thread.Sleep(50);
            }
            File.WriteAllBytes(Path.Combine(StorageConfigManager.GetRecordingsPath(running.Conf, id), "r1.avi"), new byte[] { 1 });
            var all = new StatisticsFiltersModel { From = t0.AddHours(-1), To = t0.AddHours(1) };
            StorageEventModel[] Stored() => Next(running.Storage.GetEvents(id, all), "stored events");
            Until(() => Stored().Length == 4, 20);

            // The folders' oldest files are reported every 36 s; the rows older than both go.
            Until(() => Stored().Length < 4, 60);
            Thread.Sleep(2000);
            var kept = Stored();
            Assert.Equal(new[] { t0.AddMinutes(3), t0.AddMinutes(2), t0.AddMinutes(1) }, kept.Select(e => e.EventTime));
            Assert.Equal(new[] { "s3", "s2", "s1" }, kept.Select(e => e.Snapshot?.FileName));
        }
    }
}
