using System;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Threading;
using UtilsIPC;
using Xunit;

namespace Ixnotro.Tests.Ipc
{
    public class MemoryPipeTests
    {
        [Fact]
        public void ValueSentBeforeReceiverExistsArrivesIntactAfterReconnect()
        {
            var name = "TestPipe" + Guid.NewGuid().ToString("N");
            var ctx = new EventLoopScheduler();
            // The client side opens an existing pipe, so it keeps failing until the service side creates it.
            using var send = new PipeWrapper<SendMemoryPipe<IPCValueWrapper<string, int>>>(ctx,
                () => new SendMemoryPipe<IPCValueWrapper<string, int>>(name, 1024, true));
            Thread.Sleep(1200);
            Assert.Null(send.Pipe);

            using var recv = new PipeWrapper<ReceiveMemoryPipe<IPCValueWrapper<string, int>>>(ctx,
                () => new ReceiveMemoryPipe<IPCValueWrapper<string, int>>(name, 1024, false, true));
            IPCValueWrapper<string, int> got = null;
            var arrived = new ManualResetEventSlim();
            using var sub = recv.ObservePipe.Select(p => p.ObserveValue).Switch()
                .Subscribe(v => { got = v; arrived.Set(); });
            recv.ObserveReady.Where(r => r).Timeout(TimeSpan.FromSeconds(5)).FirstAsync().Wait();
            send.ObserveReady.Where(r => r).Timeout(TimeSpan.FromSeconds(5)).FirstAsync().Wait();

            send.Pipe.Send(new IPCValueWrapper<string, int>("camera 1", 42));

            Assert.True(arrived.Wait(TimeSpan.FromSeconds(5)));
            Assert.Equal("camera 1", got.Value1);
            Assert.Equal(42, got.Value2);
        }
    }
}
