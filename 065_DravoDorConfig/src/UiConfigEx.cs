/*
 * Copies the same five UI settings field by field between three shapes: the immutable model, its
 * IPC form and the stored UiConfig. Each pair of conversions carries the values across unchanged.
 */
using Ixnotro.Common.Types;

namespace DravoDor.Config
{
	public static class UiConfigEx
	{
		public static UiConfigIpc ConvertIpc(this UiConfigModel conf)
		{
			return new UiConfigIpc(conf.Locale,conf.Theme, conf.PlayerType, conf.RenderFps, conf.IdleTimeout);
		}

		public static UiConfigModel ConvertIpc(this UiConfigIpc conf)
		{
			return new UiConfigModel(conf.Locale, conf.Theme, conf.PlayerType, conf.RenderFps, conf.IdleTimeout);
		}


		internal static UiConfigModel Convert(this UiConfig dev)
		{
			var valid = UiConfig.GetValid(dev);
			return new UiConfigModel(valid.Locale, valid.Theme, valid.PlayerType, valid.RenderFps, valid.IdleTimeout);
		}

		/// <summary>
		/// Goes through UiConfig.Create, so the stored form always gets a fresh inner Config.
		/// </summary>
		internal static UiConfig Convert(this UiConfigModel dev)
		{
			return UiConfig.Create(dev.Locale, dev.Theme,dev.PlayerType, dev.RenderFps, dev.IdleTimeout);
		}
	}
}
