/*
 * A bindable description of one footer button: its text, its command with parameter, and whether
 * it is the default button. It derives from DependencyObject so each value can be set through
 * bindings.
 */
using System;
using System.Windows;
using System.Windows.Input;
using UtilsWpf;

namespace Ixnotro.Common.Ui.Control.Dialogs
{
    public class DialogFooterButton : DependencyObject
    {
        public bool IsDefault
        {
            get { return (bool)GetValue(IsDefaultProperty); }
            set { SetValue(IsDefaultProperty, value); }
        }

        public string Content
        {
            get { return (string)GetValue(ContentProperty); }
            set { SetValue(ContentProperty, value); }
        }

        public ICommand Command
        {
            get { return (ICommand)GetValue(CommandProperty); }
            set { SetValue(CommandProperty, value); }
        }

        public object CommandParameter
        {
            get { return GetValue(CommandParameterProperty); }
            set { SetValue(CommandParameterProperty, value); }
        }

        /// <summary>
        /// Content and Command are registered together with SetContent and SetCommand respectively.
        /// CommandParameter and IsDefault are registered without such a method.
        /// </summary>
        public static readonly DependencyProperty ContentProperty = PropDpEx.Register(o => o.Content, o => o.SetContent);
        public static readonly DependencyProperty CommandProperty = PropDpEx.Register(o => o.Command, o => o.SetCommand);
        /// <summary>
        /// The parameter is held as a plain object, so any value or null is accepted and passed on
        /// with Command.
        /// </summary>
        public static readonly DependencyProperty CommandParameterProperty = PropDpEx.Register(o => o.CommandParameter);
        public static readonly DependencyProperty IsDefaultProperty = PropDpEx.Register(o => o.IsDefault);


        private void SetContent(String name)
        {

        }

        private void SetCommand(ICommand cmd)
        {

        }
    }
}
