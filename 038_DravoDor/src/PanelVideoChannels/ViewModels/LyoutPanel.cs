/*
 * Abstract dependency-object base type for the views held in CurrentLayout.
 */
using System.Windows;

namespace DravoDor.PanelVideoChannels.ViewModels
{
	public abstract class LyoutPanel : DependencyObject
	{
		protected LyoutPanel()
		{
		}
	}
}
