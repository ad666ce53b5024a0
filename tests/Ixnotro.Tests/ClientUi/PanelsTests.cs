using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Reflection;
using System.Resources;
using System.Threading;
using Ixnotro.Common.Models;
using Ixnotro.Common.Types;
using Ixnotro.Common.Ui.Control.VideoFilesList;
using Ixnotro.Common.Ui.Control.VideoFilesList.Models;
using Ixnotro.Common.Utils.CameraWizard;
using Ixnotro.Core.Interfaces;
using Ixnotro.Core.Interfaces.Permissions;
using Ixnotro.Storage.Interfaces.Types;
using Ixnotro.Storage.Ui.Statistics;
using Ixnotro.Storage.Ui.Statistics.ViewModels.Models;
using Ixnotro.Tests.Foundation;
using NotificationService.Contract;
using PanelNotify.ViewModels;
using PanelNotify.ViewModels.Notifications;
using PanelRecentEvents;
using UtilsCommon;
using Xunit;
using DBEventsViewModel = Ixnotro.Storage.Ui.Statistics.ViewModels.DBEventsViewModels.DBEventsViewModel;

namespace Ixnotro.Tests.ClientUi
{
    public class PanelsTests
    {
        /// <summary>CameraUrls.xml as the wizard loads it: a WPF resource of the devices panel assembly.</summary>
        private static string ShippedCameraUrls()
        {
            var asm = typeof(PanelDevices.PanelDevicesPresenter).Assembly;
            using var resources = new ResourceReader(asm.GetManifestResourceStream(asm.GetName().Name + ".g.resources"));
            var entry = resources.Cast<DictionaryEntry>().Single(e => (string)e.Key == "cameraurls.xml");
            using var reader = new StreamReader((Stream)entry.Value);
            return reader.ReadToEnd();
        }

        [Fact]
        public void WizardPatternBuildsTheCameraUri()
        {
            var finder = new StreamUriPatternsFinder(ShippedCameraUrls());

            var hikvision = finder.Find("hikvision").Single();
            Assert.Equal("rtsp://user:pw@192.168.1.10:554/Streaming/Channels/101", hikvision.ToUri("192.168.1.10", "1", "user", "pw", "", ""));

            var axis = finder.Find("axis mjpeg").Single();
            Assert.True(axis.IsWidthRequired && axis.IsHeightRequired);
            Assert.Equal("http://admin:secret@10.0.0.3/axis-cgi/mjpg/video.cgi?resolution=640x480",
                axis.ToUri("10.0.0.3", "", "admin", "secret", "640", "480"));
        }

        private static string ArchiveFile(string dir, string name, DateTime created)
        {
            var path = Path.Combine(dir, name);
            File.WriteAllBytes(path, new byte[] { 1 });
            File.SetCreationTime(path, created);
            // Mono on Linux cannot set a creation time and reports the older of change and write times.
            File.SetLastWriteTime(path, created);
            return path;
        }

        [Fact]
        public void ArchiveListsTheChannelsAviFilesInRangeNewestFirst()
        {
            var dir = TestDirs.New();
            ArchiveFile(dir, "early.avi", new DateTime(2024, 5, 1, 8, 0, 0));
            ArchiveFile(dir, "late.avi", new DateTime(2024, 5, 3, 18, 0, 0));
            ArchiveFile(dir, "before.avi", new DateTime(2024, 4, 30, 23, 0, 0));
            ArchiveFile(dir, "after.avi", new DateTime(2024, 5, 4, 0, 1, 0));
            ArchiveFile(dir, "snapshot.jpg", new DateTime(2024, 5, 2, 12, 0, 0));

            using var watcher = new VideoArchiveWatcher(null);
            var listed = watcher.Start(dir, new DateFilterModel(new DateTime(2024, 5, 1), new DateTime(2024, 5, 4)))
                .FirstAsync().Timeout(TimeSpan.FromSeconds(10)).Wait()
                .Match(initial => initial, _ => null, _ => null, _ => null);

            Assert.Equal(new[] { "late.avi", "early.avi" }, listed.Select(f => f.Name));
            Assert.Equal(Path.Combine(dir, "late.avi"), listed[0].Path);
            Assert.Equal(new DateTime(2024, 5, 3, 18, 0, 0), listed[0].Date);
        }

        [Fact]
        public void ShownStatisticsEventsAreExportedToCsvInTimeOrder()
        {
            var t0 = new DateTime(2024, 3, 5, 10, 20, 30, 123, DateTimeKind.Utc);
            var shown = new[]
            {
                new StorageEventModel { EventType = EventTypeModels.Loitering, Origin = OriginsModels.Vehicle, ObjectNumber = 3, EventTime = t0.AddSeconds(5) },
                new StorageEventModel
                {
                    EventType = EventTypeModels.ObjectAppear, Origin = OriginsModels.Pedestrian, ObjectNumber = 7, EventTime = t0,
                    Rule = new RuleModel { Name = "Door" }, Snapshot = new MediaStoragePackModel { FileName = "snap1", FileExtension = "jpg" }
                }
            };
            var vm = new DBEventsViewModel(Observable.Return("/snapshots"), Observable.Return(shown));
            var exports = new List<StorageEventModel[]>();
            InlineContext.Run(() =>
            {
                using (vm.Start(Id<ICoreChannelConfigModel>.NewId("c1"), Observable.Return("Cam 1"))
                           .Subscribe(r => exports.Add(r.Match(e => e))))
                {
                    Assert.Equal(2, vm.Events.Count);
                    vm.ExportCommand.Execute(null);
                }
            });

            var file = Path.Combine(TestDirs.New(), "events.csv");
            var culture = Thread.CurrentThread.CurrentCulture;
            Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
            try
            {
                CsvExportGenerator.StoreEventsReport(file, new ExportEventsModel("Cam 1", exports.Single(), "/snapshots", t0, t0.AddHours(1)));
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = culture;
            }

            string Time(DateTime t) => t.ToLocalTime().ToString("MM/dd/yyyy HH:mm:ss.fff", CultureInfo.InvariantCulture);
            Assert.Equal(new[]
            {
                "Cam 1",
                $"{Time(t0)},ObjectAppear,Pedestrian,Door,7,snap1.jpg",
                $"{Time(t0.AddSeconds(5))},Loitering,Vehicle,,3,"
            }, File.ReadAllLines(file));
        }

        private sealed class ShownNotifications : INotificationService
        {
            public IObservable<NotifyModel[]> ObserveNotifications { get; set; }
            public void AddNotification(NotifyModel model, string Caller = "") { }
            public void RemoveNotification(Id<NotifyModel> id, string Caller = "", int ln = 0) { }
            public void RequestInitialInto() { }
        }

        [Fact]
        public void WrongAiOverheadPresetGetsItsRowWhichOpensTheChannelsAnalyticsSettingsAndLetsGoOfTheChannelOnClose()
        {
            // The panel's view model as PanelNotifyPresenter starts it; the presenter builds a WPF control, and a
            // report link reads the WPF Application, so no report is listed: Mono lacks WPF.
            var engine = new FakeClientEngine();
            var panel = new PanelNotifyViewModel();
            var shown = new ShownNotifications { ObserveNotifications = Observable.Never<NotifyModel[]>().StartWith(new NotifyModel[] { new WrongPresetAiOverheadModel("c1", true, new int[0]) }) };
            InlineContext.Run(() =>
            {
                using (panel.Start(shown, Observable.Return(new[] { LocationPermissionFlags.WrongPresetAi }), engine).Subscribe())
                {
                    var row = Assert.IsType<WrongPresetAiOverheadNotifyViewModel>(Assert.Single(panel.Notifications));
                    Assert.Equal("Cam 1", row.ChannelName);
                    row.ChangeSettingsCommand.Execute(null);
                    Assert.Equal((0L, SettingsType.AnalyticsProfiles), engine.SettingsRequested.Single());
                }
                // Closing the panel disposes its rows, and the row stops following the channel's name.
                Assert.False(engine.Name.HasObservers);
            });
        }

        [Fact]
        public void RecentEventsKeep30PerChannelWithoutBit30And500WithIt()
        {
            // The count each channel's event batches carry; the list view model trims the channel to it.
            // Reflection: the presenter's only way in, Start, builds the WPF view, which Mono lacks.
            var presenter = new RecentEventsPresenter(null, Scheduler.Immediate);
            var rule = typeof(RecentEventsPresenter).GetMethod("GetEventsCount", BindingFlags.NonPublic | BindingFlags.Instance);
            int Kept(int permission) => (int)rule.Invoke(presenter, new object[] { permission });

            Assert.Equal(30, Kept(0));
            Assert.Equal(30, Kept(~(1 << 30)));
            Assert.Equal(500, Kept(1 << 30));
            Assert.Equal(500, Kept((1 << 30) | (1 << 25)));
        }
    }
}
