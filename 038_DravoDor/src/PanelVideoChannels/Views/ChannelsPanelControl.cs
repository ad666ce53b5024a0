/*
 * Control with a ContentStyle dependency property, a bindable Style slot its template can apply to
 * content.
 */
using System.Windows;
using System.Windows.Controls;
using UtilsWpf;

namespace DravoDor.PanelVideoChannels.Views;

internal class ChannelsPanelControl : Control
{
    public static readonly DependencyProperty ContentStyleProperty = PropDpEx.Register(nameof(ContentStyle));
    public Style? ContentStyle
    {
        get => (Style?)GetValue(ContentStyleProperty);
        set => SetValue(ContentStyleProperty, value);
    }
}
