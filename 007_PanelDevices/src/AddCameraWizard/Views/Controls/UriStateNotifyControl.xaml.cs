/*
 * A style-driven control holding a three-state UriValid flag (true, false or null) and a Fill
 * brush, with no logic of its own.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using UtilsWpf;

namespace PanelDevices.AddCameraWizard.Views.Controls
{
    internal class UriStateNotifyControl : Control
    {
        public static readonly DependencyProperty UriValidProperty = PropDpEx.Register(nameof(UriValid));

        public static readonly DependencyProperty FillProperty = PropDpEx.Register(nameof(Fill));
        public bool? UriValid
        {
            get { return (bool?)GetValue(UriValidProperty); }
            set { SetValue(UriValidProperty, value); }
        }
        public Brush Fill
        {
            get { return (Brush)GetValue(FillProperty); }
            set { SetValue(FillProperty, value); }
        }
        public UriStateNotifyControl()
        {

        }
    }
}
