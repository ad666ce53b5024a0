/*
 * Bare Control subclass that adds only an empty constructor.
 */
using System.Windows.Controls;

namespace PanelRecentEvents.Views
{
	class RecentEventsControl : Control
	{
		public RecentEventsControl()
		{
		}
	}
}
