/*
 * Produces a sequence that completes at once without any state, so the error state emits no
 * transition on its own.
 */
using System;
using System.Reactive.Linq;
using Loggers;
using UtilsCommon;
using IScheduler = System.Reactive.Concurrency.IScheduler;

namespace Ixnotro.Communication.Rest.Channel.States
{
    internal class ErrorWorker : ChannelWorker
    {
        public override IObservable<ChannelState> Run(IScheduler dataCtx, ChannelData data)
        {
            LoggerEx.LogDebug1($"====> {nameof(ErrorWorker)}");
            // The single null is filtered out.
            return  Observable.Return<ChannelState?>(null).Where(i => i.HasValue).Select(i => i.Value);
        }
    }
}
