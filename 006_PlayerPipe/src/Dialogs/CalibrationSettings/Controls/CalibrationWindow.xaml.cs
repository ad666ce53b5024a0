/*
 * Code-behind for a DialogWindow whose content InitializeComponent loads from XAML.
 */
using Ixnotro.Common.Ui.Control;

namespace Player.Pipe.Dialogs.CalibrationSettings.Controls;

public partial class CalibrationWindow : DialogWindow
{
    public CalibrationWindow()
    {
        InitializeComponent();
    }
}
