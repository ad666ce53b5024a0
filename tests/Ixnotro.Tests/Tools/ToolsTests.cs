using System;
using System.IO;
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

        [Fact]
        public void ServiceToolInstallsThroughScAndAnswersUnknownCommand()
        {
            var state = TestDirs.New();
            Environment.SetEnvironmentVariable("SC_STATE_DIR", state);
            Environment.SetEnvironmentVariable("PATH", Path.Combine(Repo(), "stubs", "sc") + Path.PathSeparator + Environment.GetEnvironmentVariable("PATH"));
            var main = typeof(ServiceUtil).Assembly.EntryPoint;
            var output = new StringWriter();
            var stdout = Console.Out;
            Console.SetOut(output);
            try
            {
                main.Invoke(null, new object[] { new[] { "INSTALL", "DemoSvc", "x.exe" } });
                main.Invoke(null, new object[] { new[] { "FOO", "DemoSvc" } });
            }
            finally
            {
                Console.SetOut(stdout);
            }

            Assert.Contains("Unknown command: FOO", output.ToString());
            var binPath = Path.Combine(state, "DemoSvc", "binPath");
            Assert.True(WaitFor(() => File.Exists(binPath)));
            Assert.Equal(new FileInfo("x.exe").FullName, File.ReadAllText(binPath).Trim());
        }

        [Fact]
        public void LegacyCleanupRemovesFolderAndSkipsMissingOne()
        {
            var dir = Path.Combine(TestDirs.New(), "Lorvetia Light v.3");
            Directory.CreateDirectory(Path.Combine(dir, "sub"));
            File.WriteAllText(Path.Combine(dir, "sub", "a.txt"), "x");
            var cleanup = Assembly.LoadFrom(Path.Combine(Path.GetDirectoryName(typeof(ToolsTests).Assembly.Location), "LorvetiaInstallCleanup.exe")).EntryPoint;

            cleanup.Invoke(null, new object[] { new[] { dir } });
            Assert.False(Directory.Exists(dir));

            cleanup.Invoke(null, new object[] { new[] { dir } });
            Assert.False(Directory.Exists(dir));
        }
    }
}
