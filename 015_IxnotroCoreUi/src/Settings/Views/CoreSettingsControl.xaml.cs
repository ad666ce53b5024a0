/*
 * Code-behind for the core settings control; it loads its content defined in XAML when
 * constructed.
 */
using System.Windows.Controls;

namespace Ixnotro.Core.Ui.Settings.Views
{
    internal partial class CoreSettingsControl : Control
    {
        public CoreSettingsControl()
        {
            InitializeComponent();
        }
    }
}
