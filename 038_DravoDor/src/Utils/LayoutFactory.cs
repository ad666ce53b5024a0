/*
 * Holds the one ILayoutMapper in use and replaces it when the layout mode changes. Init stores the
 * config manager and rebuilds the mapper for the current mode. SetMode builds a fresh mapper with
 * whatever manager is stored at that moment. Instance stays null until one of them runs.
 */
using Ixnotro.Common.Types;
using DravoDor.Configs.PanelVideoChannelsConfig;

namespace DravoDor.Utils
{
    public static class LayoutFactory
    {
        private static VideoLayoutsTypes _layoutMode;
        private static ILayoutMapper _instance = null;
        private static IVideoPanelConfigManager _configManager;

        public static void Init(IVideoPanelConfigManager iconfMngr)
        {
            _configManager = iconfMngr;
            SetMode(_layoutMode);
        }
        public static void SetMode(VideoLayoutsTypes mode)
        {
            _layoutMode = mode;
            // A new mapper starts with no stored grid, so a custom one needs GetLayoutInfo or
            // UpdateLayout before its Max properties or AddPanel are used.
            if (mode == VideoLayoutsTypes.Custom)
            {
                _instance = new CustomLayoutMapper(_configManager);
            }
            else
            {
                _instance = new DefaultLayoutMapper(_configManager);
            }       
        }

        public static ILayoutMapper Instance
        {
            get { return _instance; }
        }
    }
}
