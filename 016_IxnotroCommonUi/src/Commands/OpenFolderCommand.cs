/*
 * Opens the parameter's string form through the shell, for example a folder path in the file
 * manager. The code is the same as OpenExternalLinkCommand.
 */
using Loggers;
using System;
using System.Diagnostics;
using System.Windows.Input;
using System.Windows.Markup;

namespace Ixnotro.Common.Ui.Commands
{
    public class OpenFolderCommand : MarkupExtension, ICommand
    {
        public event EventHandler CanExecuteChanged;
        public void Execute(object parameter)
        {
            var link = parameter?.ToString();
            // A null parameter does nothing. Failures to start are caught and logged.
            if (link == null) 
                return;

            try
            {
                Process process = new Process
                {
                    StartInfo =
                    {
                        UseShellExecute = true,
                        FileName = link
                    }
                };
                process.Start();
            }
            catch(Exception e)
            {
                LoggerEx.Log(e);
            }
        }

        public bool CanExecute(object parameter) => true;

        public override object ProvideValue(IServiceProvider serviceProvider) => this;
    }
}
