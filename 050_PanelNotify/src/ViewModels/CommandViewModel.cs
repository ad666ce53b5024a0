/*
 * Wraps one command model for binding, exposing its key, type and command text, plus a command
 * that hands its parameter to the shared execute command.
 */
using System.Windows.Input;
using Ixnotro.Core.Interfaces;
using UtilsWpf;

namespace PanelNotify.ViewModels
{
    internal class CommandViewModel
    {
        public CommandModel Model { get; }

        public string ResKey =>
            Model.ResKey;

        public CommandType CType =>
            Model.cType;

        public string Command =>
            Model.Command;

        public ICommand ExecuteActionCommand { get; }

        public CommandViewModel(CommandModel model, IObservableCommand<CommandModel> executeCommand)
        {
            Model = model;

            // The can-execute predicate always returns true, and the model sent on is the command
            // parameter m, not Model.
            ExecuteActionCommand = new SimpleCommand<CommandModel>(m => ((ICommand)executeCommand).Execute(m), m => true);
        }
    }
}
