using System;
using System.IO;
using System.Linq;
using BatchTool;
using Ixnotro.Common.Configs;
using Ixnotro.Core.Configs;
using Ixnotro.Tests.Configs;
using Xunit;

namespace Ixnotro.Tests.Tools
{
    public class BatchToolTests
    {
        private static void Write(string path, string text)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, text);
        }

        [Fact]
        public void StorageBackupOfAConfigFolderWithoutStorageConfigHasNoChannels()
        {
            var conf = Ixnotro.Tests.Foundation.TestDirs.New();
            try
            {
                var storage = StorageBackupInfo.Create(conf, new[] { "0b4a1c2e-0001-4a5b-9c0d-000000000001" });
                Assert.Empty(storage.ChannelBackups);
            }
            finally
            {
                Directory.Delete(conf, true);
            }
        }

        [Fact]
        public void MenuActionsChangeChannelFilesAndRestoreBringsThemBack()
        {
            using var tool = new Tool(_ => { });
            // The tool works on the brand's service config folder; one that is there already is set aside meanwhile.
            var conf = EnvironmentConfig.ServiceBaseConfigDir;
            var aside = conf + ".aside-" + Guid.NewGuid().ToString("N");
            if (Directory.Exists(conf))
                Directory.Move(conf, aside);
            try
            {
                Write(Path.Combine(conf, "CoreConfig", "Config.xml"), "<CoreConfig xmlns=\"http://vendor.example/ixnotro/s60development-3.3.8-sp/Core.Config.Xml\"/>");
                foreach (var (dir, root) in new[] { ("LorvetiaCommunicationsConfig", "IxnotroConfig"), ("ManualDeviceConfig", "DevicesPanelConfig"),
                             ("RecentEventsConfig", "RecentEventsConfig"), ("ServicePanelConfig", "ServicePanelConfig"), ("VideoPanelConfig", "VideoPanelConfig") })
                    Write(Path.Combine(conf, dir, "Config.xml"), $"<{root}/>");
                Directory.CreateDirectory(Path.Combine(conf, "StorageConfig"));
                var id = "0b4a1c2e-0001-4a5b-9c0d-000000000001";
                ChannelConfigManager.Create(id, ChannelConfigTests.Channel(id, "Cam1"));
                Write(Path.Combine(conf, "CoreConfig", "VaConfig", id, "vaextensions.xml"), "<VaExtensions><Extensions/></VaExtensions>");
                Write(Path.Combine(conf, "CoreConfig", "VaConfig", id, "Analytics", "vaconfig.xml"), "<VaConfig><Skip>0</Skip></VaConfig>");

                tool.Backup();
                tool.SetChannelsState(true);
                tool.SetVideoFramesToSkip(2);
                tool.SetAnalyticsFramesToSkip(1);
                tool.EnableHardwareDecode(true);
                tool.SetNoSignalTimeout(9);

                var state = tool.GetCurrentState().Single();
                Assert.Equal("Cam1", state.Name);
                Assert.True(state.Disabled);
                Assert.Equal(2, state.SkipVideoFrames);
                Assert.Equal(1, state.SkipAnalyticsFranes);
                Assert.True(state.UseHardware);
                Assert.Equal(9, state.NoSignalTimeout);

                tool.Restore(tool.GetBackups().Single().Backup);
                var restored = tool.GetCurrentState().Single();
                Assert.False(restored.Disabled);
                Assert.Equal(0, restored.SkipVideoFrames);
                Assert.Equal(0, restored.SkipAnalyticsFranes);
                Assert.False(restored.UseHardware);
                Assert.Equal(5, restored.NoSignalTimeout);
            }
            finally
            {
                if (Directory.Exists(conf))
                    Directory.Delete(conf, true);
                if (Directory.Exists(aside))
                    Directory.Move(aside, conf);
            }
        }
    }
}
