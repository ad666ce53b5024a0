using System;
using System.Linq;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Threading;
using Ixnotro.Service.Contract;
using Ixnotro.Service.IPC;
using Ixnotro.StateInfo;
using Ixnotro.StateInfo.ViewModles;
using Player.Interfaces;
using UtilsWpf;
using Xunit;

namespace Ixnotro.Tests.ClientUi
{
    public class StateWindowTests
    {
        [Fact]
        public void ChannelsAndStatesArriveOverTheInfoIpc()
        {
            using var server = new ServiceIpcInfoServer(new EventLoopScheduler(), "9301");
            using var host = new ServiceHost(new EventLoopScheduler(), "9301");
            using var answers = server.ObserveAskChanges.Subscribe(_ => server.SendCollectionInoChanged(new[]
            {
                new ChannelStateInf { Id = "2", Name = "Yard", State = EVideoState.NoSignal },
                new ChannelStateInf { Id = "1", Name = "Gate", State = EVideoState.Normal }
            }));
            using var perms = server.ObserveAskPermissions.Subscribe(_ => { server.SendInfoLocationPermissions(0xFFFFFFFF); server.SendIsUiPassword(false); });
            ChannelStateInf[] states = null;
            uint perm = 0;
            using var subStates = host.ObserveCollectionInoChanged.Subscribe(c => states = c);
            using var subPerm = host.ObserveInfoLocationPermissions.Subscribe(p => perm = p);
            host.ObserveReady.Where(r => r).Take(1).Timeout(TimeSpan.FromSeconds(10)).Wait();
            server.ObserveReady.Where(r => r).Take(1).Timeout(TimeSpan.FromSeconds(10)).Wait();

            host.SendAskChanges(true);
            host.SendAskPermissions(true);
            for (var i = 0; i < 100 && (states == null || perm == 0); i++) Thread.Sleep(100);

            // The state window builds one row per channel from what the info IPC delivered.
            var commands = Enumerable.Range(0, 7).Select(_ => new SubjectCommand<string>()).ToArray();
            ChannelStateInfoViewModel Row(ChannelStateInf c, bool uiPassword) => new ChannelStateInfoViewModel(c.Id, c.Name, c.State, perm, uiPassword,
                commands[0], commands[1], commands[2], commands[3], commands[4], commands[5], commands[6]);
            var rows = states.OrderBy(c => c.Name).Select(c => Row(c, false)).ToArray();
            Assert.Equal(new[] { "Gate", "Yard" }, rows.Select(r => r.Name));
            Assert.Equal(new bool?[] { false, true }, rows.Select(r => r.IsError));
            Assert.NotEmpty(rows[0].MenuItems);
            Assert.Empty(Row(states[0], true).MenuItems);
        }
    }
}
