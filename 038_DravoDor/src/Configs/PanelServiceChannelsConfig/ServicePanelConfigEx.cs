/*
 * Converts between the stored service-panel config and its model by copying Size, EventsSize and
 * Collapsed in both directions. Conf0 is not copied, so a config built from a model has Conf0 left
 * null.
 */
using System;
using Ixnotro.Common.Types;
using Ixnotro.Common.Ui.Configs;
using UtilsCommon;

namespace DravoDor.Configs.PanelServiceChannelsConfig
{
	internal static class ServicePanelConfigEx
	{
		public static ServicePanelConfigModel Convert(this ServicePanelConfig dev) => new ServicePanelConfigModel(dev.Size, dev.EventsSize, dev.Collapsed);

		public static ServicePanelConfig Convert(this ServicePanelConfigModel dev) =>
			new ServicePanelConfig
			{
				EventsSize = dev.EventsSize,
				Size = dev.Size,
				Collapsed = dev.Collapsed
			};
	}
}
