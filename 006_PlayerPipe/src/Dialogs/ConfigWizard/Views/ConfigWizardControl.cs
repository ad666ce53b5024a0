/*
 * Bare WPF control hosted by the channel wizard dialog; it adds only a string Title dependency
 * property.
 */
using System.Windows.Controls;
using UtilsWpf;

namespace Player.Pipe.Dialogs.ConfigWizard.Views;

internal class ConfigWizardControl : Control
{
    public static readonly System.Windows.DependencyProperty TitleProperty = PropDpEx.Register("Title");

    public string Title
    {
        get { return (string)this.GetValue(TitleProperty); }
        set { this.SetValue(TitleProperty, value); }
    }
}
