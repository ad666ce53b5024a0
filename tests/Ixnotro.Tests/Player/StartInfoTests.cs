using System;
using System.IO;
using Player.Contracts;
using Xunit;

namespace Ixnotro.Tests.Player
{
    public class StartInfoTests
    {
        [Fact]
        public void ServiceArgumentsAreParsedBackByThePlayer()
        {
            // Built as 026 VideoPipeFlow builds it: channel id, the analytics config folder, service pid, run id.
            var uid = Guid.NewGuid().ToString();
            var args = new StartInfo("cam1", "/data/VaConfig", 4242, uid).ToString().Split(' ');

            var parsed = StartInfoFactory.FromInput(args);

            Assert.Equal("cam1", parsed.Id);
            Assert.Equal(Path.Combine("/data/VaConfig", "cam1"), parsed.ChannelDir);
            Assert.Equal(4242, parsed.Pid);
            Assert.Equal(uid, parsed.RuntimeUid);
            Assert.Equal(StartInfoFactory.StartInfoType.RealTime, parsed.InfoType);
        }

        [Fact]
        public void BrokenArgumentIsRefused()
        {
            Assert.Throws<FormatException>(() => StartInfoFactory.FromInput(new[] { "%%%not-base64%%%" }));
        }
    }
}
