using System.Windows.Controls;

namespace DravoDor.Windows.Views.Controls
{
    /// <summary>
    /// Lookless: the rows and columns fields come from its template in General.xaml, bound to
    /// ChangeCustomLayoutViewModel.
    /// </summary>
    internal class ChangeCustomLayoutControl : Control
    {
    }
}
