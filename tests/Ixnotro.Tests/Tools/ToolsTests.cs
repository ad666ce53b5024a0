using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using Ixnotro.Tests.Foundation;
using ServiceTool;
using Xunit;

namespace Ixnotro.Tests.Tools
{
    public class ToolsTests
    {
        private static string Repo([System.Runtime.CompilerServices.CallerFilePath] string here = "")
            => Path.GetFullPath(Path.Combine(Path.GetDirectoryName(here), "..", "..", ".."));

        private static bool WaitFor(Func<bool> cond)
        {
            for (var i = 0; i < 100 && !cond(); i++) Thread.Sleep(100);
            return cond();
        }

        /// <summary>The sc stand-in on PATH, keeping its services in a folder of this test's own.</summary>
        private static string ScState()
        {
            var state = TestDirs.New();
            Environment.SetEnvironmentVariable("SC_STATE_DIR", state);
            Environment.SetEnvironmentVariable("PATH", Path.Combine(Repo(), "stubs", "sc") + Path.PathSeparator + Environment.GetEnvironmentVariable("PATH"));
            return state;
        }

        private static MethodInfo MainOf(string exe)
            => Assembly.LoadFrom(Path.Combine(Path.GetDirectoryName(typeof(ToolsTests).Assembly.Location), exe)).EntryPoint;

        [Fact]
        public void ServiceToolInstallsThroughSc()
        {
            var state = ScState();
            typeof(ServiceUtil).Assembly.EntryPoint.Invoke(null, new object[] { new[] { "INSTALL", "DemoSvc", "x.exe" } });

            var binPath = Path.Combine(state, "DemoSvc", "binPath");
            Assert.True(WaitFor(() => File.Exists(binPath)));
            Assert.Equal(new FileInfo("x.exe").FullName, File.ReadAllText(binPath).Trim());
        }

        [Fact]
        public void InstallCreatesBothServicesAndUninstallRemovesThem()
        {
            var state = ScState();
            string[] Services() => Directory.GetDirectories(state).Select(Path.GetFileName).OrderBy(n => n).ToArray();
            // The install folder is the current one; this one holds no service exe, so the starts fail and nothing runs.
            var installDir = TestDirs.New();
            var cwd = Environment.CurrentDirectory;
            Environment.CurrentDirectory = installDir;
            try
            {
                MainOf("ServiceInstall.exe").Invoke(null, new object[] { new string[0] });
                Assert.True(WaitFor(() => Services().Length == 2));
                Assert.Equal(new[] { "BrightlaneIxnotroService", "BrightlaneNotifyService" }, Services());
                Assert.Equal(Path.Combine(installDir, "Ixnotro.Service.exe"), File.ReadAllText(Path.Combine(state, "BrightlaneIxnotroService", "binPath")).Trim());

                MainOf("ServiceUninstall.exe").Invoke(null, new object[] { new string[0] });
                Assert.True(WaitFor(() => Services().Length == 0));
            }
            finally
            {
                Environment.CurrentDirectory = cwd;
            }
        }

        [Fact]
        public void LegacyCleanupRemovesFolderAndSkipsMissingOne()
        {
            var dir = Path.Combine(TestDirs.New(), "Lorvetia Light v.3");
            Directory.CreateDirectory(Path.Combine(dir, "sub"));
            File.WriteAllText(Path.Combine(dir, "sub", "a.txt"), "x");
            var cleanup = MainOf("LorvetiaInstallCleanup.exe");

            cleanup.Invoke(null, new object[] { new[] { dir } });
            Assert.False(Directory.Exists(dir));

            cleanup.Invoke(null, new object[] { new[] { dir } });
            Assert.False(Directory.Exists(dir));
        }
    }
}
