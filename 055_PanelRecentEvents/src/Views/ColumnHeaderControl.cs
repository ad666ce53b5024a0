/*
 * ContentControl subclass that adds nothing but an empty constructor.
 */
using System.Windows;
using System.Windows.Controls;

namespace PanelRecentEvents.Views
{
	class ColumnHeaderControl : ContentControl
	{
		public ColumnHeaderControl()
		{
		}
	}
}
