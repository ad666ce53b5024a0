/*
 * Immutable snapshot of the five UI settings, set once in the constructor. Changing one value
 * means building a new instance, as the manager's setters do.
 */
using Ixnotro.Resources.Defines;

namespace DravoDor.Config
{
	public class UiConfigModel
	{
		public Locales Locale { get; }
		public Themes Theme { get; }
		public PlayerType PlayerType { get; }

		public int RenderFps { get; }

		public int IdleTimeout { get; }

		public UiConfigModel(Locales locale, Themes theme, PlayerType playerType, int renderFps, int idleTimeout)
		{
			Locale = locale;
			Theme = theme;
			PlayerType = playerType;
			RenderFps = renderFps;
			IdleTimeout = idleTimeout;
		}
	}
}
