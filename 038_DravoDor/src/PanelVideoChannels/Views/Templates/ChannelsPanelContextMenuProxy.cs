/*
 * Freezable holding a bindable Host element; as a Freezable it can sit in resources and still take
 * bindings, letting a context menu reach that host.
 */
using System.Windows;
using UtilsWpf;

namespace DravoDor.PanelVideoChannels.Views.Templates;

internal class ChannelsPanelContextMenuProxy : Freezable
{
    public static readonly DependencyProperty HostProperty = PropDpEx.Register(nameof(Host));
    public FrameworkElement? Host
    {
        get { return (FrameworkElement?)GetValue(HostProperty); }
        set { SetValue(HostProperty, value); }
    }

    // Abstract method implementation
    protected override Freezable CreateInstanceCore() => new ChannelsPanelContextMenuProxy();
}
