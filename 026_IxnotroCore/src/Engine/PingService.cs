/*
 * Receives one channel's ping booleans over an inter-process memory pipe and exposes them as an
 * observable delivered on the given scheduler; disposing closes the pipe.
 */
using Ixnotro.Common.Records;
using Ixnotro.Common.Utils.IPCPipes;
using Loggers;
using Player.Contracts;
using System;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using UtilsCommon;
using UtilsDisposables;

namespace Ixnotro.Core.Engine
{
    internal class PingService : DisposableBase
    {
        public IObservable<bool> ObservePing { get; }

        private readonly CompositeTrack _disposables = new CompositeTrack();

        public PingService(string chanId, IScheduler ctx)
        {
            // The buffer size comes from the IPipePing.Ping method info, and registering the pipe
            // in _disposables lets Dispose release it.
            var pingRecive = _disposables.AddNew(new ReceiveMemoryPipe<IpcValueWrapper<bool>>(chanId, nameof(IPipePing.Ping), MemoryPipeUtils.GetBufferSize(typeof(IPipePing).GetMethod(nameof(IPipePing.Ping))), false));
            // Null wrappers are dropped before unwrapping, and the error lambda hands failures to
            // LogChannel with the channel id.
            ObservePing = pingRecive.ObserveValue.Where(i => i != null).Select(it => it.Value, e => e.LogChannel(chanId)).ObserveOnSafe(ctx);
        }

        protected override void Dispose(bool disposing)
        {
            if (!disposing)
                return;

            _disposables.Dispose();
        }
    }
}
