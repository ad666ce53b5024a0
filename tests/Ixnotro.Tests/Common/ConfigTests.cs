using System;
using System.IO;
using System.Reactive.Concurrency;
using Ixnotro.Backup;
using Ixnotro.Common.Configs;
using Ixnotro.Common.Types;
using Ixnotro.Tests.Foundation;
using Xunit;

namespace Ixnotro.Tests.Common
{
    public class ConfigTests
    {
        [Fact]
        public void ConfigIsSavedReadBackAndRestoredFromBackupWhenFileIsBroken()
        {
            var dir = TestDirs.New();
            BackupManager.Init("backup_test.db", Path.Combine(dir, "Backup"));
            using var cm = new ConfigManager<GlobalConfigIpc>(Path.Combine(dir, "Configs"), "Config.xml",
                () => new GlobalConfigIpc { LocationName = "default" }, new EventLoopScheduler(), "GlobalConfigTest");

            Assert.True(cm.Save(new GlobalConfigIpc { LocationName = "home", Version = "1.2", Perm = 7 }));
            var loaded = cm.Load();
            Assert.Equal("home", loaded.LocationName);
            Assert.Equal(7u, loaded.Perm);

            File.WriteAllText(Path.Combine(dir, "Configs", "Config.xml"), "<GlobalConfigIpc><broken");
            var restored = cm.Load();
            Assert.Equal("home", restored.LocationName);
            Assert.Equal("1.2", restored.Version);
        }

        [Fact]
        public void EnvironmentPathsAreBuiltFromConfigDirName()
        {
            EnvironmentConfig.InitConfig("Brightlane");
            var root = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Brightlane");

            Assert.Equal(root, EnvironmentConfig.ServiceConfigPath);
            Assert.Equal(Path.Combine(root, "Configs"), EnvironmentConfig.ServiceBaseConfigDir);
            Assert.Equal(Path.Combine(root, "Configs", "Backup"), EnvironmentConfig.ServiceConfigBackupDir);
            Assert.Equal(Path.Combine(root, "Data"), EnvironmentConfig.ServiceBaseDataDir);
            Assert.Equal(Path.Combine(root, "Logs"), EnvironmentConfig.ServiceBaseLogsDir);
        }
    }
}
