using System;
using System.IO;
using System.Linq;
using System.Reactive.Linq;
using Ixnotro.Common.Configs;
using Ixnotro.Common.Models;
using Ixnotro.Common.Types;
using Ixnotro.Core.Configs;
using Ixnotro.Core.Configs.PlayBack;
using Ixnotro.Storage.Configs;
using Ixnotro.Tests.Foundation;
using Xunit;

namespace Ixnotro.Tests.Configs
{
    public class ChannelConfigTests
    {
        private static readonly TimeSpan Wait = TimeSpan.FromSeconds(10);

        internal static CoreChannelConfigModel Channel(string id, string name) => new CoreChannelConfigModel(id, name, DateTime.UtcNow, CameraTypes.Manual,
            new ManualPlaybackConfigModel("rtsp://127.0.0.1:8554/live", new Credentials { UserName = "u", Password = "p" },
                Resolutions.p720, StreamTypes.Unknown, StreamFormates.Auto, false, 5, 0, false),
            new AnalyticsConfigModel(true), true, 0, false, true, false);

        [Fact]
        public void CoreAndChannelConfigsAreWrittenReadBackAndDiskChangesReachObservers()
        {
            var root = TestDirs.New();
            EnvironmentConfig.InitConfig(root);
            using var core = CoreConfigManager.Get();
            core.CreateIfEmpty();
            core.SetLocationName("Lab");
            Assert.Equal("Lab", core.ObserveConfig.Select(p => p.Current.LocationName).Where(n => n == "Lab").FirstAsync().Timeout(Wait).Wait());

            var id = Guid.NewGuid().ToString();
            ChannelConfigManager.Create(id, Channel(id, "Cam1"));
            // The engine rescans after writing a channel, as here. Mono raises the watcher's Created events for
            // VaConfig and the channel folder on two pool threads at once; in the manager's Throttle each then
            // cancels the other's timer, so the folder events alone can end in no rescan.
            core.Refresh();
            Assert.True(File.Exists(Path.Combine(root, "Configs", "CoreConfig", id, "Config.xml")));
            Assert.DoesNotContain(">p<", File.ReadAllText(Path.Combine(root, "Configs", "CoreConfig", id, "Config.xml")));
            Assert.Contains(id, core.ObserveChannels.Where(c => c.Contains(id)).FirstAsync().Timeout(Wait).Wait());

            using var chan = ChannelConfigManager.Get(id);
            var first = chan.ObserveConfig.FirstAsync().Timeout(Wait).Wait().Current;
            Assert.Equal("Cam1", first.Name);
            Assert.Equal("p", first.Playback.Credential.Password);

            ChannelConfigManager.Create(id, Channel(id, "Renamed"));
            var changed = chan.ObserveConfig.Where(p => p.Current.Name == "Renamed").FirstAsync().Timeout(Wait).Wait();
            Assert.Equal("Cam1", changed.Previous.Name);
        }
    }
}
