using System;
using System.IO;
using Ixnotro.Backup;
using Xunit;

namespace Ixnotro.Tests.Foundation
{
    public class BackupTests
    {
        [Fact]
        public void SavedConfigIsReadBackAndReplacedAndMissingOneIsNull()
        {
            var dir = TestDirs.New();
            BackupManager.Init(BackupManager.BackupServiceName, dir);

            BackupManager.SaveConfig("core", "<Config>1</Config>");
            Assert.Equal("<Config>1</Config>", BackupManager.GetConfig("core"));

            BackupManager.SaveConfig("core", "<Config>2</Config>");
            Assert.Equal("<Config>2</Config>", BackupManager.GetConfig("core"));
            Assert.Single(new BackupProcessor(BackupManager.BackupServiceName, dir, true).GetConfigs());

            Assert.Null(BackupManager.GetConfig("absent"));
            Assert.True(File.Exists(Path.Combine(dir, BackupManager.BackupServiceName)));
        }
    }

    internal static class TestDirs
    {
        public static string New()
        {
            var dir = Path.Combine(Path.GetTempPath(), "ixnotro-tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return dir;
        }

        public static int FreePort()
        {
            var l = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
            l.Start();
            var port = ((System.Net.IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return port;
        }
    }
}
