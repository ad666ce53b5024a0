/*
 * Serializable video-panel settings: a layout type, a preset layout, a custom grid size and two
 * channel lists, the default one in Panels and the custom one in CustomPanels, all held in the
 * nested Conf0. Create builds an instance with every field set. GetValid returns Conf0 as it is,
 * without checking it, so it is null if Conf0 was never assigned.
 */
using System;
using Ixnotro.Common.Types;

namespace DravoDor.Configs.PanelVideoChannelsConfig
{
	public class VideoPanelConfig
	{
		public class Config
		{
			public VideoLayoutsTypes VideoPanelsType { get; set; }
			public Int32 CustomColumns { get; set; }
			public Int32 CustomRows { get; set; }
			public VideoLayouts Layout { get; set; }
			/// <summary>
			/// The model exposes this list as DefaultPanels.
			/// </summary>
			public UiChannelConfig[] Panels { get; set;}
			public UiChannelConfig[] CustomPanels {get;set;}
		}
		public Config Conf0 { get; set; }


		internal static Config GetValid(VideoPanelConfig conf) => conf.Conf0;

		public static VideoPanelConfig Create(
					VideoLayoutsTypes ltype, 
					VideoLayouts layout, 
					Int32 ccolumns, 
					Int32 crows, 
					UiChannelConfig[] panels,
					UiChannelConfig[] customPanels) =>
			new VideoPanelConfig
			{
				Conf0 = new Config
				{
					Layout = layout,
					Panels = panels,
					CustomPanels = customPanels,
					VideoPanelsType = ltype,
					CustomColumns = ccolumns,
					CustomRows = crows
				}
			};
	}
}
