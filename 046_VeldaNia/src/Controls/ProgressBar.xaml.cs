/*
 * A user control whose code-behind only loads its XAML content.
 */
using System.Windows.Controls;

namespace VeldaNia.Controls
{
    public partial class ProgressBar : UserControl
    {
        public ProgressBar() : base() { InitializeComponent(); }
    }
}
