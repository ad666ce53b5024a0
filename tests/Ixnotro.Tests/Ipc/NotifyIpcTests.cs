using System;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Threading;
using NotificationService.Contract;
using NotificationService.Proxy;
using NotifyService.IPC;
using Xunit;

namespace Ixnotro.Tests.Ipc
{
    public class NotifyIpcTests
    {
        [Fact]
        public void ServiceNotificationsReachTheProxy()
        {
            const int brandId = 9101;
            using var server = new NotifyIPCServer(new EventLoopScheduler(), brandId.ToString());
            using var proxy = new NotifyServiceProxy(brandId);
            NotifyModel[] got = null;
            var arrived = new ManualResetEventSlim();
            using var sub = proxy.ObserveNotifications.Subscribe(a => { got = a; arrived.Set(); });
            server.ObserveReady.Timeout(TimeSpan.FromSeconds(10)).Wait();

            var when = new DateTime(2024, 1, 2, 3, 4, 5, DateTimeKind.Utc);
            server.SendServiceNotifications(new NotifyModel[]
            {
                new InvalidTimeNotifyModel(when),
                new ChannelRecordingNotifyModel("chan1", "user1")
            });

            Assert.True(arrived.Wait(TimeSpan.FromSeconds(10)));
            Assert.Equal(when, Assert.IsType<InvalidTimeNotifyModel>(got[0]).ServerTime);
            Assert.Equal("chan1", Assert.IsType<ChannelRecordingNotifyModel>(got[1]).ChannelId);
        }
    }
}
