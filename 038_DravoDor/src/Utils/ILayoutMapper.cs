/*
 * Contract for placing channel panels on a video grid. DefaultLayoutMapper implements it for the
 * fixed grids and CustomLayoutMapper for a user-sized grid, and LayoutFactory chooses which one is
 * live. Methods that change panels save the result through the config manager instead of returning
 * it.
 */
using Ixnotro.Common.Types;
using DravoDor.Configs;
using DravoDor.Configs.PanelVideoChannelsConfig;
using DravoDor.PanelVideoChannels.Models;

using UtilsCommon;

namespace DravoDor.Utils
{
    public interface ILayoutMapper
    {
        int MaxAvailable { get; }

        int MaxRows { get; }

        int MaxColumns { get; }

        void AddPanel(DropOnGridData data, UiChannelConfigModel[] models, LayoutInf layoutInf);

        LayoutInf GetDefaultLayoutInfo();

        LayoutInf GetForLayout(VideoLayouts layout);

        LayoutInf GetLayoutInfo(VideoPanelConfigModel config);

        void RemovePanel(Id<ICoreChannelConfigModel> id, UiChannelConfigModel[] models, LayoutInf layoutInf);

        void RemovePanels(UiChannelConfigModel[] models);

        void UpdatePanels(LayoutInf layoutInf, UiChannelConfigModel[] models);

        /// <summary>
        /// The next grid size after inf; the custom mapper returns its current grid.
        /// </summary>
        Ixnotro.Common.Types.Nullable<LayoutInf> FindNext(LayoutInf inf);

        void SwapPanels(SwapModel sm);
          
        void UpdateLayout(VideoPanelConfigModel config);

        bool GetCurrentOnLive(VideoPanelConfigModel conf, Id<ICoreChannelConfigModel> id);

        UiChannelConfigModel[] GetPanels(VideoPanelConfigModel config);
    }
}
