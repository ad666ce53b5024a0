/*
 * Maps the stored video-panel config to its model and back, converting each channel entry with its
 * own Convert. When reading, null channel arrays are tolerated. When writing, Select is called on
 * both model arrays directly.
 */
using System;
using System.Linq;
using Ixnotro.Common.Types;
using Ixnotro.Common.Ui.Configs;
using UtilsCommon;

namespace DravoDor.Configs.PanelVideoChannelsConfig
{
	internal static class VideoPanelConfigEx
	{
		public static VideoPanelConfigModel Convert(this VideoPanelConfig dev)
		{
			var e = VideoPanelConfig.GetValid(dev);
			var ltype = e.VideoPanelsType;
			var layout = e.Layout;
			var ccolumns = e.CustomColumns;
			var crows = e.CustomRows;
			// A null array stays null here; the model constructor then replaces it with an empty
			// array, which is why the reverse Convert can skip null checks.
			var panels = e.Panels?.Select(it => it.Convert()).ToArray();
			var customPanels = e.CustomPanels?.Select(it => it.Convert()).ToArray();
			return new VideoPanelConfigModel(ltype, layout, ccolumns, crows, panels, customPanels);
		}

		public static VideoPanelConfig Convert(this VideoPanelConfigModel dev) =>
				VideoPanelConfig.Create(
						dev.VideoPanelsType, 
						dev.Layout, 
						dev.CustomColumns, 
						dev.CustomRows, 
						dev.DefaultPanels.Select(it => it.Convert()).ToArray(), 
						dev.CustomPanels.Select(it => it.Convert()).ToArray()
				);
	}
}
