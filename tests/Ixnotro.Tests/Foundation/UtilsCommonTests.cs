using System.Collections.Generic;
using System.Linq;
using UtilsCommon;
using Xunit;

namespace Ixnotro.Tests.Foundation
{
    public class UtilsCommonTests
    {
        private interface IChannel { }

        [Fact]
        public void IdsRebuiltFromSameStringAreOneDictionaryKey()
        {
            var map = new Dictionary<Id<IChannel>, string> { [new Id<IChannel>("a1")] = "first" };
            map[Id<IChannel>.NewId("a1")] = "second";

            Assert.Single(map);
            Assert.Equal("second", map[new Id<IChannel>("a1")]);
            Assert.True(new Id<IChannel>("a1") == new Id<IChannel>("a1"));
            Assert.True(new Id<IChannel>("a1") != new Id<IChannel>("b2"));
            Assert.False(new Id<IChannel>("a1") == null);
            Assert.Equal("a1", new Id<IChannel>("a1").ToString());
        }

        [Fact]
        public void UpdateJoinSplitsRunningAgainstConfiguredChannels()
        {
            var running = new[] { "cam1", "cam2" };
            var configured = new[] { new Id<IChannel>("cam2"), new Id<IChannel>("cam3") };

            var diff = running.UpdateJoin(configured, r => r, c => c.Value);

            Assert.Equal(new[] { "cam3" }, diff.ToAdd.Select(i => i.Value));
            Assert.Equal(new[] { "cam1" }, diff.ToRemove);
            Assert.Equal("cam2", Assert.Single(diff.Common).Item1);
        }
    }
}
