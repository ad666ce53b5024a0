/*
 * Declares the operations that change the video panel layout configuration (custom grid size,
 * preset layout, layout type, channel swaps and removals) and exposes the resulting configuration
 * as an observable stream of ConfigsPair values, alongside the enum of preset grid sizes.
 */
using System;
using System.Reactive.Linq;
using System.Xml.Serialization;
using Ixnotro.Common.Configs;
using DravoDor.Utils;
using UtilsCommon;
using Ixnotro.Common.Types;

namespace DravoDor.Configs.PanelVideoChannelsConfig
{
    public interface IVideoPanelConfigManager
    {
        IObservable<ConfigsPair<VideoPanelConfigModel>> ObserveConfig { get; }
        void SetCustomSettings(int customColums, int customRows, UiChannelConfigModel[] panels);
        void SetDefaultSettings(VideoLayouts layout, UiChannelConfigModel[] panels);
        void SetVideoPanelType(VideoLayoutsTypes vptype);
        void SwapCustomChannels(Id<ICoreChannelConfigModel> chan1, Id<ICoreChannelConfigModel> chan2);
        void SwapDefaultChannels(Id<ICoreChannelConfigModel> chan1, Id<ICoreChannelConfigModel> chan2);
        void RemoveChannel(Id<ICoreChannelConfigModel> id);
        void RemoveChannels(Id<ICoreChannelConfigModel>[] id);
    }

    /// <summary>
    /// Each preset's summary gives its grid as two sizes, and the digits in the name give the same
    /// two numbers in reverse order, so l3_2 is summarised as 2х3.
    /// </summary>
    public enum VideoLayouts
    {
        /// <summary>
        /// 1х2
        /// </summary>
        l2_1,
        /// <summary>
        /// 2х2
        /// </summary>
        l2_2,
        /// <summary>
        /// 2х3
        /// </summary>
        l3_2,
        /// <summary>
        /// 3х3
        /// </summary>
        l3_3,
        /// <summary>
        /// 3х4
        /// </summary>
        l4_3,
        /// <summary>
        /// 4х4
        /// </summary>
        l4_4,
    }
}
