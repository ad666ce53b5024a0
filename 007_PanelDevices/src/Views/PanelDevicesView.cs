/*
 * Defines an empty WPF control used as the devices panel view.
 */
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Windows;
using System.Windows.Controls;

namespace PanelDevices.Views
{
    class PanelDevicesView : Control
    {
        public PanelDevicesView()
        {

        }
    }
}
