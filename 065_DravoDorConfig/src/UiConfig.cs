/*
 * Holds the UI settings in the shape the config manager stores: an outer object wrapping one
 * mutable Config with locale, theme, player type, render rate and idle timeout.
 */
using System.Reactive.Concurrency;
using Ixnotro.Common.Configs;
using Ixnotro.Common.Ui.Configs;
using Ixnotro.Resources.Defines;
using UtilsCommon;

namespace DravoDor.Config
{
	public class UiConfig
	{
		public class Config
		{
			public Locales Locale { get; set; }
			public Themes Theme { get; set; }
			public PlayerType PlayerType { get; set; }

			public int RenderFps { get;  set; }

			public int IdleTimeout { get; set; }
		}

		
		public Config Conf0 { get; set; }

		/// <summary>
		/// Hands back Conf0 exactly as stored, without copying or checking it.
		/// </summary>
		internal static Config GetValid(UiConfig conf)
		{
			return conf.Conf0;
		}



		public static UiConfig Create(Locales locale, Themes theme, PlayerType playerType, int renderFps,int idleTimeout)
		{
			return new UiConfig
			{
				Conf0 = new Config
				{
					Locale = locale, 
					Theme = theme, 
					PlayerType = playerType,
					RenderFps = renderFps,
					IdleTimeout = idleTimeout
				}
			};
		}
	}
}
