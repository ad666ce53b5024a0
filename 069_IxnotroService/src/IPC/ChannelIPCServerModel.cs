using System;
using Ixnotro.Common.Models;

namespace Ixnotro.Service.IPC
{
    /// <summary>
    /// Holds the handlers the channel ipc server uses to answer requests
    /// </summary>
    public class ChannelIPCServerModel
    {
        public Func<bool, IObservable<AnalyticsModel>> Ret_r_ReturnAnalyticsModel { get; }

        public ChannelIPCServerModel(
            Func<bool, IObservable<AnalyticsModel>> ret_r_ReturnAnalyticsModel
        ) {
            this.Ret_r_ReturnAnalyticsModel = ret_r_ReturnAnalyticsModel;
        }
    }
}
