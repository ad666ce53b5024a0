/*
 * Each operation returns void, takes one argument and has a BufferSize of 1024, so no payload here
 * may exceed that buffer. Most take IpcValueWrapper values, while SetVideoContext and
 * RequestChannelSettings pass model objects directly under the same limit.
 */
using Ixnotro.Common.Models;
using Ixnotro.Common.Utils.IPCPipes;

namespace Player.Contracts
{
    /// <summary>
    /// pipe callback contract for controlling player from host application
    /// </summary>
    public interface IPipeCallBack
    {
        [IpcAttributes(BufferSize = 1024)]
        void SetVideoContext(VideoPipeContext context);

        [IpcAttributes(BufferSize = 1024)]
        void SetPermission(IpcValueWrapper<int> dummy);

        [IpcAttributes(BufferSize = 1024)]
        void Stop(IpcValueWrapper<bool> dummy);

        [IpcAttributes(BufferSize = 1024)]
        void DeleteChannel(IpcValueWrapper<bool> dummy);

        [IpcAttributes(BufferSize = 1024)]
        void SetUserId(IpcValueWrapper<string> id);

        [IpcAttributes(BufferSize = 1024)]
        void SetAnalyticsEnabled(IpcValueWrapper<bool> enabled);

        [IpcAttributes(BufferSize = 1024)]
        void RequestSnapshot(IpcValueWrapper<bool> dummy);

        [IpcAttributes(BufferSize = 1024)]
        void RequestTracMap(IpcValueWrapper<bool> dummy);

        [IpcAttributes(BufferSize = 1024)]
        void ResetTrackMap(IpcValueWrapper<bool> dummy);

        /// <summary>
        /// The hwnd value travels as a long, which holds a full 64-bit value.
        /// </summary>
        [IpcAttributes(BufferSize = 1024)]
        void RequestInitialConfigure(IpcValueWrapper<long> hwnd);

        /// <summary>
        /// ChannelSettingsModel is passed whole, so all of it must fit the same 1024 buffer as the
        /// wrapped flags.
        /// </summary>
        [IpcAttributes(BufferSize = 1024)]
        void RequestChannelSettings(ChannelSettingsModel model);

        [IpcAttributes(BufferSize = 1024)]
        void RequestAnalyticsModel(IpcValueWrapper<bool> dummy);
    }
}
