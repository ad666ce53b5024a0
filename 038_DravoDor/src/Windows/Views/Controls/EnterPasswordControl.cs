using System.Windows.Controls;

namespace DravoDor.Windows.Views.Controls
{
    /// <summary>
    /// Lookless: the password field and the enter button come from its template in General.xaml,
    /// bound to EnterPasswordViewModel.
    /// </summary>
    internal class EnterPasswordControl : Control
    {
    }
}
