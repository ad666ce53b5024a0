/*
 * Immutable pairing of a core channel's typed Id with a SettingsType value, both fixed when the
 * model is constructed.
 */
using Ixnotro.Common.Models;
using Ixnotro.Common.Types;
using UtilsCommon;

namespace DravoDor.PanelServiceChannels.Models
{
	public class SettingsModel
	{
		public Id<ICoreChannelConfigModel> Id { get; }

		public SettingsType SettingsType { get; }

		public SettingsModel(Id<ICoreChannelConfigModel> id, SettingsType settingsType)
		{
			Id = id;
			SettingsType = settingsType;
		}
	}
}
