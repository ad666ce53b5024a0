/*
 * Declares a single Ping call that carries a wrapped bool within a 1024 buffer.
 */
using Ixnotro.Common.Utils.IPCPipes;

namespace Player.Contracts
{
    public interface IPipePing
    {
        [IpcAttributes(BufferSize = 1024)]
        void Ping(IpcValueWrapper<bool> dummy);
    }
}
