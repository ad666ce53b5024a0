using System.Windows.Controls;

namespace PanelDevices.AddOnvifChannelDialog.Views
{
    /// <summary>
    /// Lookless control; its look comes from the style in General.xaml.
    /// </summary>
    internal class OnvifChannelDialogView : Control
    {
    }
}
