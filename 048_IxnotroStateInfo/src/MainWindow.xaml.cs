using Ixnotro.Common.Ui.Control;
using System.Windows;

namespace Ixnotro.StateInfo
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : DialogWindow
    {
        /// <summary>
        /// Content is set by the presenter through mainPanel.
        /// </summary>
        public MainWindow()
        {
            InitializeComponent();
        }
    }
}
