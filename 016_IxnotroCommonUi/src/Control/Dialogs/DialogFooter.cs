/*
 * A footer control whose look comes from a style or template. It exposes the following as
 * dependency properties: a help link, a style for a custom control and its alignment, and left and
 * right button lists. The constructor gives each instance its own lists.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using UtilsWpf;

namespace Ixnotro.Common.Ui.Control.Dialogs
{
    public class DialogFooter : System.Windows.Controls.Control
    {
        public static readonly DependencyProperty HelpLinkProperty = PropDpEx.Register(o => o.HelpLink);
        public static readonly DependencyProperty CustomControlStyleProperty = PropDpEx.Register(o => o.CustomControlStyle);
        public static readonly DependencyProperty LeftButtonsProperty = PropDpEx.Register(o => o.LeftButtons);
        public static readonly DependencyProperty RightButtonsProperty = PropDpEx.Register(o => o.RightButtons);

        public static readonly DependencyProperty CustomControlHorizontalAlignmentProperty = PropDpEx.Register(o => o.CustomControlHorizontalAlignment);

        /// <summary>
        /// Sets the horizontal alignment for the custom control placed in the footer. Any value of
        /// the HorizontalAlignment enum is accepted.
        /// </summary>
        public HorizontalAlignment CustomControlHorizontalAlignment
        {
            get => (HorizontalAlignment)GetValue(CustomControlHorizontalAlignmentProperty);
            set => SetValue(CustomControlHorizontalAlignmentProperty, value);
        }



        public string HelpLink
        {
            get { return (string)GetValue(HelpLinkProperty); }
            set { SetValue(HelpLinkProperty, value); }
        }

        public Style CustomControlStyle
        {
            get { return (Style)GetValue(CustomControlStyleProperty); }
            set { SetValue(CustomControlStyleProperty, value); }
        }

        /// <summary>
        /// Left and right buttons live in plain Lists. Adding to or removing from them raises no
        /// collection-change notice, so a change made after the list is bound may not appear until
        /// the property is set again.
        /// </summary>
        public List<Button> LeftButtons
        {
            get { return (List<Button>)GetValue(LeftButtonsProperty); }
            set { SetValue(LeftButtonsProperty, value); }
        }

        public List<Button> RightButtons
        {
            get { return (List<Button>)GetValue(RightButtonsProperty); }
            set { SetValue(RightButtonsProperty, value); }
        }

        public DialogFooter()
        {
            // Assigning new lists here gives every footer its own collections, so buttons added to
            // one footer never show up in another.
            LeftButtons = new List<Button>();
            RightButtons = new List<Button>();
        }
    }
}
