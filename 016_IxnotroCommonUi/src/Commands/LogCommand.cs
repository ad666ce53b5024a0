/*
 * Markup extension and command that logs an Exception passed as its parameter.
 */
using Loggers;
using System;
using System.Windows.Input;
using System.Windows.Markup;

namespace Ixnotro.Common.Ui.Commands
{
    public class LogCommand : MarkupExtension, ICommand
    {
        public event EventHandler CanExecuteChanged;
        public void Execute(object param)
        {
            // Any parameter that is not an Exception is ignored.
            if (!(param is Exception e))
                return;
            LoggerEx.Log(e);
        }

        public bool CanExecute(object parameter) => true;

        public override object ProvideValue(IServiceProvider serviceProvider) => this;
    }
}
