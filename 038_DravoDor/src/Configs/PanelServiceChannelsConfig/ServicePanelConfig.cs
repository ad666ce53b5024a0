/*
 * Stored service-panel config whose own nested Config, held in Conf0, carries no fields; Create
 * fills Conf0, and GetValid returns it unchanged.
 */
using Ixnotro.Common.Types;
using Ixnotro.Common.Ui.Configs;

namespace DravoDor.Configs.PanelServiceChannelsConfig
{
	public class ServicePanelConfig : PanelUiConfig
	{
		public class Config
		{
		}
		public Config Conf0 { get; set; }


		internal static Config GetValid(ServicePanelConfig conf) => conf.Conf0;

		public static ServicePanelConfig Create() =>
			new ServicePanelConfig
			{
				Conf0 = new Config()
			};
	}
}
