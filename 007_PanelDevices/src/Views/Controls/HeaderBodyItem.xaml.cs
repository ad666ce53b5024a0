/*
 * User control exposing four bindable dependency properties and no logic: header and body text, an
 * identifier, and PrefferedWidth. ActualSizeChangedBehavior writes PrefferedWidth from its host's
 * ActualWidth.
 */
using System.Windows;
using System.Windows.Controls;
using UtilsWpf;

namespace PanelDevices.Views.Controls;

public class HeaderBodyItem : UserControl
{
    /// <summary>
    /// Written by ActualSizeChangedBehavior once when it starts and again whenever its host
    /// resizes.
    /// </summary>
    public static readonly DependencyProperty PrefferedWidthProperty = PropDpEx.Register<double, HeaderBodyItem>();
    public double PrefferedWidth
    {
        get => (double)GetValue(PrefferedWidthProperty);
        set => SetValue(PrefferedWidthProperty, value);
    }

    public static readonly DependencyProperty HeaderProperty = PropDpEx.Register<string, HeaderBodyItem>();
    public string Header
    {
        get => (string)GetValue(HeaderProperty);
        set => SetValue(HeaderProperty, value);
    }
    public static readonly DependencyProperty BodyProperty = PropDpEx.Register<string, HeaderBodyItem>();
    public string Body
    {
        get => (string)GetValue(BodyProperty);
        set => SetValue(BodyProperty, value);
    }
    public static readonly DependencyProperty IdProperty = PropDpEx.Register<string, HeaderBodyItem>();
    public string Id
    {
        get => (string)GetValue(IdProperty);
        set => SetValue(IdProperty, value);
    }
}
