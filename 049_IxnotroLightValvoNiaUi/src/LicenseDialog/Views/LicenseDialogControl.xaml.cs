using System.Windows;
using System.Windows.Controls;
using Ixnotro.Light.ValvoNia.Ui.LicenseDialog.ViewModels;

namespace Ixnotro.Light.ValvoNia.Ui.LicenseDialog.Views
{
    /// <summary>
    /// Code-behind for the dialog's view; its content comes from the XAML and the bound view model.
    /// </summary>
    internal partial class LicenseDialogControl : Control
    {
        public LicenseDialogControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// A password box offers no bindable password, so each change is copied to the view model.
        /// </summary>
        private void OnPasswordChanged(object sender, RoutedEventArgs e)
        {
            if (DataContext is LicenseDialogViewModel vm)
                vm.Password = ((PasswordBox)sender).Password;
        }
    }
}
