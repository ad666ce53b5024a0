using System.Windows.Controls;

namespace DravoDor.PanelServiceChannels.Views
{
    /// <summary>
    /// Lookless: the channel list comes from its template in General.xaml, bound to
    /// ServiceChannelsPanelViewModel.ServiceChannels.
    /// </summary>
    internal class ServiceChannelsPanelControl : Control
    {
    }
}
