using System.Diagnostics;
using Ixnotro.Core.Engine;
using Xunit;

namespace Ixnotro.Tests.Service
{
    public class PlayerLaunchTests
    {
        [Fact]
        public void WithoutAUserTokenTheProgramStartsInTheServicesSession()
        {
            // Called as VideoPipeFlow starts Player.Pipe.exe: program, command line, folder. Here no
            // console user's token can be had, so it starts as a child of this process.
            var id = ProcessExtensions.StartProcessAsCurrentUser("sh", "-c \"sleep 2\"", "/bin");

            var proc = Process.GetProcessById(id);
            Assert.NotEqual(Process.GetCurrentProcess().Id, id);
            Assert.True(proc.WaitForExit(10000));
        }
    }
}
