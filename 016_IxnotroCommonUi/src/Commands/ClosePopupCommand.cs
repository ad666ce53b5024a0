/*
 * Markup extension and command that closes the Popup passed as its parameter; it is always
 * executable.
 */
using System;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Markup;

namespace Ixnotro.Common.Ui.Commands
{
    public class ClosePopupCommand : MarkupExtension,ICommand
    {
        public bool CanExecute(object parameter) => true;
        public void Execute(object parameter)
        {
            // A parameter that is not a Popup, including null, is silently ignored.
            if (!(parameter is Popup popup))
                return;
            popup.IsOpen = false;
        }

        public event EventHandler CanExecuteChanged;

        public override object ProvideValue(IServiceProvider serviceProvider) => this;   
    }
}
