/*
 * Adds one dependency property, ContentStyle, to a ContentControl; the class applies that Style
 * nowhere itself, so its use rests on a template or binding.
 */
using System.Windows;
using System.Windows.Controls;
using UtilsWpf;

namespace Ixnotro.Common.Ui.Control
{
    public class StyleSelectorComtrol : ContentControl
    {
        public static readonly DependencyProperty ContentStyleProperty =
            PropDpEx.Register<Style, StyleSelectorComtrol>(nameof(ContentStyle));

        public Style ContentStyle
        {
            get => (Style)GetValue(ContentStyleProperty);
            set => SetValue(ContentStyleProperty, value);
        }
    }
}
