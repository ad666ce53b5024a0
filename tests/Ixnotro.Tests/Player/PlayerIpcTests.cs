using System;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Threading;
using Ixnotro.Common.Models;
using Ixnotro.Common.Types;
using Ixnotro.Core.Configs;
using Ixnotro.Player.IPC;
using Player.Contracts;
using Xunit;

namespace Ixnotro.Tests.Player
{
    public class PlayerIpcTests
    {
        /// <summary>
        /// Joins a player's ServiceHost to the service's channel server over the pipes, sends with the host and
        /// returns what the server receives.
        /// </summary>
        static T SentToService<T>(Func<ChannelServiceIPCServer, IObservable<T>> observe, Action<ServiceHost> send) where T : class
        {
            var channel = "ch" + Guid.NewGuid().ToString("N");
            using var server = new ChannelServiceIPCServer(new EventLoopScheduler(), channel);
            using var host = new ServiceHost(new EventLoopScheduler(), channel);
            T got = null;
            var arrived = new ManualResetEventSlim();
            using var sub = observe(server).Subscribe(m => { got = m; arrived.Set(); });
            server.ObserveReady.Where(r => r).Timeout(TimeSpan.FromSeconds(10)).FirstAsync().Wait();
            host.ObserveReady.Where(r => r).Timeout(TimeSpan.FromSeconds(10)).FirstAsync().Wait();
            send(host);
            Assert.True(arrived.Wait(TimeSpan.FromSeconds(10)));
            return got;
        }

        [Fact]
        public void RecordingSettingsChosenInThePlayerReachTheService()
        {
            // What RecordingSettingsPresenter sends when the dialog is confirmed.
            var got = SentToService(server => server.ObservePPRecordModel.Select(w => w.Value1), host => host.SendRecordModel(new ChannelRecordingModel
            {
                Status = ERecordingStatuses.OnSchedule,
                FileFormat = ERecFileFormats.mp4,
                TimeIntervals = new[] { new WeekDayInterval { Day = WeekDays.Monday, Interval = new[] { 8, 9 } } },
                SingleEventTypes = new[] { EventTypeModels.ObjectAppear },
                LongEventPairs = new LongEventPair[0],
                Origin = new OriginsModels[0],
                Bitrate = 2000,
                Fps = 15,
                ChunkSize = 200
            }));

            Assert.Equal(ERecordingStatuses.OnSchedule, got.Status);
            Assert.Equal(ERecFileFormats.mp4, got.FileFormat);
            Assert.Equal(WeekDays.Monday, got.TimeIntervals[0].Day);
            Assert.Equal(new[] { 8, 9 }, got.TimeIntervals[0].Interval);
            Assert.Equal(new[] { EventTypeModels.ObjectAppear }, got.SingleEventTypes);
            Assert.Equal(2000, got.Bitrate);
            Assert.Equal(200, got.ChunkSize);
        }

        [Fact]
        public void ZoneRulesSetInThePlayerReachTheService()
        {
            var rules = RulesModel.GetDefault();
            rules.LoiteringRule.Radius = 3;
            var got = SentToService(server => server.ObservePPSetAnalyticsModel.Select(w => w.Value1), host => host.SendSetAnalyticsModel(new AnalyticsModel
            {
                TripWires = new TripWireModel[0],
                SpeedWires = new SpeedWireModel[0],
                RuleRegions = new[] { new RegionModel(1, Guid.NewGuid(), "zone 1", new PointModel[0], rules) }
            }));

            var r = got.RuleRegions[0].Rules;
            Assert.Equal(10, r.LoiteringRule.Time);
            Assert.Equal(3, r.LoiteringRule.Radius);
            Assert.Equal(1.5, r.RunningRule.Speed);
            Assert.Equal(10, r.QueueRule.CrowdSizeMin);
        }
    }
}
