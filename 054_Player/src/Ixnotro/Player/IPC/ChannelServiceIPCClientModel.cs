/*
 * Bundles two delegates, each taking a bool and returning an observable of analytics data; both
 * are set once in the constructor and exposed through get-only properties.
 */
using System;

using Ixnotro.Common.Models;

namespace Ixnotro.Player.IPC
{
    public class ChannelServiceIPCClientModel
    {
        public Func<bool, IObservable<AnalyticsModel>> RetPPReturnAnalyticsModel { get; }
        /// <summary>
        /// Although named for presets, this delegate produces AnalyticsInfoModel values, not
        /// AnalyticsModel.
        /// </summary>
        public Func<bool, IObservable<AnalyticsInfoModel>> RetPPReturnPresetModel { get; }
        public ChannelServiceIPCClientModel(Func<bool, IObservable<AnalyticsModel>> retPPReturnAnalyticsModel,
                                            Func<bool, IObservable<AnalyticsInfoModel>> retPPReturnPresetModel)
        {
            RetPPReturnAnalyticsModel = retPPReturnAnalyticsModel;
            RetPPReturnPresetModel = retPPReturnPresetModel;
        }
    }
}
