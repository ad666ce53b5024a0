using System;
using System.IO;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Threading;
using Ixnotro.Common.Configs;
using Notify.Service.IPC;
using Xunit;

namespace Ixnotro.Tests.Service
{
    public class NotifyServiceTests
    {
        /// <summary>The service as the service controller drives it.</summary>
        private sealed class ControlledNotifyService : Notify.Service.NotifyService
        {
            public void Start() => OnStart(new string[0]);
            public void Command(int code) => OnCustomCommand(code);
            public void Halt() => OnStop();
        }

        [Fact]
        public void StopCommandTellsTheUiToClose()
        {
            // Its constructor moves to the program's folder and points the config root at the brand's.
            var cwd = Directory.GetCurrentDirectory();
            var root = EnvironmentConfig.ApplicationName;
            ControlledNotifyService service;
            try
            {
                service = new ControlledNotifyService();
            }
            finally
            {
                Directory.SetCurrentDirectory(cwd);
                EnvironmentConfig.InitConfig(root);
            }
            // The UI's client, as 039 makes it.
            using var ui = new NotificationIPCClient(new EventLoopScheduler(), "27");
            var stop = new ManualResetEventSlim();
            using var sub = ui.ObserveStopService.Subscribe(v => { if (v.Value1) stop.Set(); });
            service.Start();
            try
            {
                // The UI was connected long before it gets told to close.
                Assert.True(ui.ObserveReady.Timeout(TimeSpan.FromSeconds(30)).Wait());
                // The code ServiceUtil.AskToStop sends.
                service.Command(130);
                Assert.True(stop.Wait(TimeSpan.FromSeconds(30)));
            }
            finally
            {
                service.Halt();
                service.Dispose();
            }
        }
    }
}
