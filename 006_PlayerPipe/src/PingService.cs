/*
 * Sends a wrapped true value as a ping over a memory pipe for the given channel; the sender is
 * built once and released with the disposal tracker.
 */
#region

using Ixnotro.Common.Utils.IPCPipes;
using Player.Contracts;
using System;
using System.Reflection;
using UtilsDisposables;

#endregion

namespace Player.Pipe
{
    internal class PingService : IDisposable
    {
        private readonly CompositeTrack _disposables = new CompositeTrack();
        private readonly SendMemoryPipe<IpcValueWrapper<bool>> _pingSender;

        public PingService(string chanId)
        {
            // The pipe is named after the Ping member, and MemoryPipeUtils sizes its buffer from
            // that method's reflection info.
            _pingSender = _disposables.AddNew(new
                SendMemoryPipe<IpcValueWrapper<bool>>(chanId,
                    nameof(IPipePing.Ping), MemoryPipeUtils.GetBufferSize(typeof(IPipePing).GetMethod(nameof(IPipePing.Ping)))
                    , true));
        }

        public void Ping()
        {
            _pingSender.Send(new IpcValueWrapper<bool>(true));
        }

        public void Dispose()
        {
            _disposables.Dispose();
        }
    }
}
