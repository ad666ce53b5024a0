using System;
using System.IO;
using System.Net;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Ixnotro.Common.Models;
using Ixnotro.Common.Types;
using Ixnotro.Core.Configs;
using Ixnotro.Core.Configs.PlayBack;
using Ixnotro.Tests.Foundation;
using Player.Contracts;
using Player.Interfaces;
using Player.Pipe.PlayerPipes;
using Player.Pipe.PlayerPipes.AnalyticsProcessors;
using Player.Pipe.PlayerPipes.EventsProcessor.Histograms.Countings;
using Player.Pipe.PlayerPipes.RecorderProcessors;
using Player.Pipe.PlayerPipes.SnapshotProcessors;
using VAnalytics.Types;
using Xunit;

namespace Ixnotro.Tests.Player
{
    public class PlayerRulesTests
    {
        private static CoreRecordingConfigModel Recording(ERecordingStatuses status, params WeekDayInterval[] schedule) =>
            new CoreRecordingConfigModel(ERecFileFormats.avi, new EventTypeModels[0], new LongEventPair[0], status,
                schedule, new OriginsModels[0], false, false, 1000, 25, 100);

        // The private rule BaseRecording.Create switches on, called through reflection: Create reaches it only with
        // flow data, which needs the native flow library.
        [Theory]
        [InlineData(ERecordingStatuses.OnSchedule, 1 << 25, ERecordingStatuses.OnSchedule)]
        [InlineData(ERecordingStatuses.OnSchedule, 1 << 24, ERecordingStatuses.Disabled)]
        [InlineData(ERecordingStatuses.OnEventsSingle, 1 << 24, ERecordingStatuses.OnEventsSingle)]
        [InlineData(ERecordingStatuses.OnEventsLong, 1 << 24, ERecordingStatuses.OnEventsLong)]
        [InlineData(ERecordingStatuses.OnEventsLong, 1 << 25, ERecordingStatuses.Disabled)]
        [InlineData(ERecordingStatuses.Permanent, 0, ERecordingStatuses.Permanent)]
        public void RecordingModeNeedsItsPermissionBit(ERecordingStatuses wanted, int permission, ERecordingStatuses expected)
        {
            var rule = typeof(BaseRecording).GetMethod("GetStatus", BindingFlags.NonPublic | BindingFlags.Static);
            Assert.Equal(expected, (ERecordingStatuses)rule.Invoke(null, new object[] { wanted, permission }));
        }

        [Fact]
        public void ScheduleMatchesOnlyTheListedHourOfToday()
        {
            // Without flow data Create hands back the non-recording processor, which still carries the schedule check.
            var processor = BaseRecording.Create(Scheduler.Immediate, null, Recording(ERecordingStatuses.OnSchedule), null, null, 1 << 25, 25.0);
            Assert.Equal("NoRecording", processor.GetType().Name);
            Assert.Equal(ERecordingStatuses.Disabled, processor.RecordingState.Wait().Status);

            // Reflection: only the recording processors, which need the native flow library, call the schedule check.
            var inTime = typeof(BaseRecording).GetMethod("InTimeInterval", BindingFlags.NonPublic | BindingFlags.Instance);
            bool Check(int dayShift, int hourShift)
            {
                DateTime before;
                bool result;
                do
                {
                    before = DateTime.Now;
                    var day = (WeekDays)(((int)before.DayOfWeek + dayShift) % 7);
                    var hour = (before.Hour + hourShift) % 24;
                    var conf = Recording(ERecordingStatuses.OnSchedule, new WeekDayInterval { Day = day, Interval = new[] { hour } });
                    result = (bool)inTime.Invoke(processor, new object[] { conf });
                } while (DateTime.Now.Hour != before.Hour); // retry across an hour boundary
                return result;
            }

            Assert.True(Check(0, 0));
            Assert.False(Check(0, 12));
            Assert.False(Check(3, 0));
        }

        private class SnapshotHost : ISnapshotHost
        {
            public readonly TaskCompletionSource<SnapshotInfo> Sent = new TaskCompletionSource<SnapshotInfo>();
            public int Count;
            public void SendSnapshot(SnapshotInfo inf)
            {
                Count++;
                Sent.TrySetResult(inf);
            }
        }

        [Fact]
        public async Task RequestedSnapshotSendsTheFrameJpegToTheHostOnce()
        {
            var host = new SnapshotHost();
            using var manager = new SendSnapshotManager(host);
            var jpeg = new byte[] { 0xFF, 0xD8, 0xFF, 0xE0, 1, 2, 3, 0xFF, 0xD9 };

            manager.ProcessSnapshot(new FrameInfo { Bytes = new byte[] { 9 } });
            manager.SendSnapshot();
            manager.ProcessSnapshot(new FrameInfo { Bytes = jpeg });
            manager.ProcessSnapshot(new FrameInfo { Bytes = new byte[] { 8 } });

            var sent = await host.Sent.Task.TimeoutAfter(TimeSpan.FromSeconds(10));
            Assert.Equal(jpeg, sent.Bytes);
            Assert.Equal(jpeg, await manager.ObserveSnapshot.FirstAsync());
            await Task.Delay(200);
            Assert.Equal(1, host.Count);
        }

        private static PlaybackChangesUtil.CheckResult Check(PlaybackConfigModel config) =>
            PlaybackChangesUtil.CheckChanges(config, null).Timeout(TimeSpan.FromSeconds(30)).Wait();

        [Fact]
        public void ManualUrlIsMarkedWithStreamTypeAndCredentials()
        {
            var result = Check(new ManualPlaybackConfigModel("rtsp://10.0.0.5:554/live", new Credentials("admin", "secret"),
                Resolutions.p720, StreamTypes.TCP, StreamFormates.MJPEG, true, 15, 0, false));

            Assert.Equal("[TCP(jpeg)]rtsp://admin:secret@10.0.0.5:554/live", result.MarkedUri);
            Assert.Equal("rtsp://10.0.0.5:554/live", result.Uri);
            Assert.True(result.IsHardware);
            Assert.Equal(15, result.NoSignalTimeout);
        }

        [Fact]
        public void UrlPatternIsFilledInAndMarked()
        {
            var hikvision = new PatternData("rtsp://", "192.168.1.10", 554, "Streaming/Channels/[CHANNEL]01", "", "", "1");
            var result = Check(new ManualPatternPlaybackConfigModel(hikvision, new Credentials("user", "pw"),
                Resolutions.None, StreamTypes.UDP, StreamFormates.Auto, false, 10, 0, false));
            Assert.Equal("[UDP]rtsp://user:pw@192.168.1.10:554/Streaming/Channels/101", result.MarkedUri);
            Assert.Equal("rtsp://user:pw@192.168.1.10:554/Streaming/Channels/101", result.Uri);

            // A pattern that takes the login in its query keeps it out of the address part.
            var tagged = new PatternData("http://", "10.0.0.7", 8080, "video.cgi?user=[USERNAME]&pwd=[PASSWORD]", "", "", "");
            Assert.Equal("[TCP(jpeg)]http://10.0.0.7:8080/video.cgi?user=user&pwd=pw", Check(new ManualPatternPlaybackConfigModel(tagged,
                new Credentials("user", "pw"), Resolutions.None, StreamTypes.TCP, StreamFormates.MJPEG, false, 10, 0, false)).MarkedUri);
        }

        [Fact]
        public void WebcamIsMarkedByItsDeviceName()
        {
            var resolution = new ResolutionModel(1280, 720);
            var result = Check(new WebCamPlaybackConfigModel("USB Camera", null, Resolutions.p480, resolution, false, 10, 0, false));

            Assert.Equal("[webcam USB Camera]", result.MarkedUri);
            Assert.Equal("USB Camera", result.Uri);
            Assert.Same(resolution, Assert.IsType<PlaybackChangesUtil.WebCheckResult>(result).SelectedResolution);
        }

        [Fact]
        public void HistogramChargesTheOpenIntervalOnlyOnce()
        {
            var data = new CounterData(CounterType.Common, new CommonFilterCriteria());
            Thread.Sleep(500);

            // Both models cover the same time at count 0: the second adds only the few
            // milliseconds since the first.
            var first = data.GenModel().CounterHist[0];
            var second = data.GenModel().CounterHist[0];
            Assert.True(first >= 0.4, $"first {first}");
            Assert.True(second - first < 0.2, $"first {first}, second {second}");
        }

        [Fact]
        public void FrameWithoutEventsGivesAnEmptyEventList()
        {
            var events = new MetadataEventConverter().Convert(new VAMetadata(new VAObject[0], new VARule[0], null));
            Assert.NotNull(events.Events);
            Assert.Empty(events.Events);
        }

        [Fact]
        public void AnEventIsKeptWhenTwoRulesShareItsRuleId()
        {
            var ruleId = Guid.NewGuid();
            var rule = new VARule(ruleId, "door", VARule.RuleTypes.Tripwire, 1, 0, new double[0], 1, new VAPoint[0], new int[0]);
            var evnt = new VAEvent(VAEventTypes.TripwireCrossed, 1, Guid.NewGuid(), ruleId, "", 0, 0, 0, DateTime.UtcNow, DateTime.UtcNow);
            var events = new MetadataEventConverter().Convert(new VAMetadata(new VAObject[0], new[] { rule, rule }, new[] { evnt })).Events;
            Assert.Equal("door", Assert.Single(events).Rule.Name);
        }
    }

    internal static class TaskTimeout
    {
        public static async Task<T> TimeoutAfter<T>(this Task<T> task, TimeSpan timeout)
        {
            if (await Task.WhenAny(task, Task.Delay(timeout)) != task)
                throw new TimeoutException();
            return await task;
        }
    }
}
