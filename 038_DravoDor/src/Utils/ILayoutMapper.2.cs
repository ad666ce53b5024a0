/*
 * Declares the mapping between video panel configurations and grid layout descriptions
 * (LayoutInf). It covers looking up a preset, finding the layout after a given one, reading the
 * grid limits, and adding, removing, swapping or listing the channel panels placed on the grid.
 */
using System;
using DravoDor.Configs;
using DravoDor.Configs.PanelVideoChannelsConfig;
using UtilsCommon;
using Ixnotro.Common.Types;

namespace DravoDor.Utils
{
    public interface ILayoutMapper
    {
        int MaxAvailable { get; }

        LayoutInf GetForLayout(VideoLayouts layout);
        int MaxRows { get; }
        int MaxColumns { get; }

        void UpdateLayout(VideoPanelConfigModel config);
        /// <summary>
        /// Returns Ixnotro's Nullable, which allows a missing next layout, so callers must check
        /// before use.
        /// </summary>
        Ixnotro.Common.Types.Nullable<LayoutInf> FindNext(LayoutInf inf);
        /// <summary>
        /// Unlike RemovePanels, AddPanel and RemovePanel also take the LayoutInf that the models
        /// are laid out in.
        /// </summary>
        void AddPanel(DropOnGridData data, UiChannelConfigModel[] models, LayoutInf layoutInf);
        void RemovePanels(UiChannelConfigModel[] models);
        void RemovePanel(Id<ICoreChannelConfigModel> id, UiChannelConfigModel[] models, LayoutInf layoutInf);

        LayoutInf GetLayoutInfo(VideoPanelConfigModel config);
        LayoutInf GetDefaultLayoutInfo();

        void UpdatePanels(LayoutInf layoutInf, UiChannelConfigModel[] models);
        void SwapPanels(DravoDor.PanelVideoChannels.Models.SwapModel sm);
        UiChannelConfigModel[] GetPanels(VideoPanelConfigModel config);
        bool GetCurrentOnLive(VideoPanelConfigModel conf, Id<ICoreChannelConfigModel> id);
    }
}
