using System.Windows.Controls;

namespace Ixnotro.Light.ValvoNia.Ui.LicenseDialog.Views
{
    /// <summary>
    /// Code-behind for the dialog's view; its content comes from the XAML and the bound view model.
    /// </summary>
    internal class LicenseDialogControl : Control
    {
        public LicenseDialogControl()
        {
        }
    }
}
