/*
 * Service-panel model that adds nothing to PanelUiConfigModel; its constructor passes size, events
 * width and the collapsed flag straight to the base.
 */
using System;
using Ixnotro.Common.Types;
using Ixnotro.Common.Ui.Configs;

namespace DravoDor.Configs.PanelServiceChannelsConfig
{
	internal class ServicePanelConfigModel : PanelUiConfigModel
	{
		public ServicePanelConfigModel(Double size, Double eventsWidth, Boolean collapsed) : base(size, eventsWidth, collapsed)
		{
		}
	}
}
