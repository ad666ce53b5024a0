/*
 * Code-behind for the progress control; it loads the control's XAML markup.
 */
using System.Windows;
using System.Windows.Controls;

namespace Updater.Ui.Controls
{
    partial class UpdaterControl : Control
    {
        public UpdaterControl()
        {
            InitializeComponent();
        }
    }
}
