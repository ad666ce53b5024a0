using System.Windows;

namespace DravoDor.Windows
{
    /// <summary>
    /// The main window. Its content hosts (DiscoveredHost, ServiceChannelsHost, VideoChannelsHost,
    /// NotifyHost, RecentEventsHost, DialogHost) and the Fog overlay are named in the markup; the
    /// presenters fill them, the window itself has no logic.
    /// </summary>
    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            InitializeComponent();
        }
    }
}
