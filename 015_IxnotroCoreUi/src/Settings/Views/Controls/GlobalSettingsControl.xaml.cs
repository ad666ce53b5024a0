/*
 * Code-behind for the global settings control; the constructor loads its content defined in XAML.
 */
using System.Windows.Controls;

namespace Ixnotro.Core.Ui.Settings.Views.Controls
{
    public partial class GlobalSettingsControl :  UserControl
    {
        public GlobalSettingsControl()
        {
            InitializeComponent();
        }
    }
}
