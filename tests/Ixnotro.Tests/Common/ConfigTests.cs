using System;
using System.IO;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using Ixnotro.Backup;
using Ixnotro.Common.Configs;
using Ixnotro.Common.Migrate;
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

            Assert.True(cm.Save(new GlobalConfigIpc { LocationName = "home", Version = "1.1", Perm = 7 }));
            // A second save replaces the backup the first one made.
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
        public void MigrationKeepsTheLegacyFolderWhenAFileCannotBeMoved()
        {
            var dir = TestDirs.New();
            var from = Path.Combine(dir, "legacy");
            var to = Path.Combine(dir, "service");
            Directory.CreateDirectory(from);
            File.WriteAllText(Path.Combine(from, "Config.xml"), "legacy");
            var cwd = Directory.GetCurrentDirectory();
            try
            {
                // The backup copy already stands where the file would be moved, so the move fails.
                ConfMigrator.Backup(from, to).LastOrDefaultAsync().Timeout(TimeSpan.FromSeconds(20)).Wait();
                Assert.Single(Directory.GetFiles(to, "*", SearchOption.AllDirectories));

                ConfMigrator.Migrate(from, to).LastOrDefaultAsync().Timeout(TimeSpan.FromSeconds(20)).Wait();
            }
            finally
            {
                Directory.SetCurrentDirectory(cwd);
            }
            Assert.Equal("legacy", File.ReadAllText(Path.Combine(from, "Config.xml")));
        }
    }
}
