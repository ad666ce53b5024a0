/*
 * Code-behind for the state-info view that only loads its XAML content.
 */
using System.Windows.Controls;

namespace Ixnotro.StateInfo.Views
{
    internal partial class StateInfoControl : UserControl
    {
        public StateInfoControl()
        {
            InitializeComponent();
        }
    
    }
}
