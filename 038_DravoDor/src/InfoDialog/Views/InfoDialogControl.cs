/*
 * Empty Control subclass that the info presenter places in its dialog, with the info view model as
 * data context.
 */
using System.Windows.Controls;

namespace DravoDor.InfoDialog.Views
{
	internal class InfoDialogControl : Control
	{
		public InfoDialogControl()
		{
		}
	}
}
