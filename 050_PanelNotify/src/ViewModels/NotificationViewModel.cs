/*
 * Builds a bindable notification with its title, command views that share one execute command, and
 * data and progress streams observed on the context current at construction. Each data item is a
 * list of keys, which are joined into one line of text after lookup in application resources.
 * Errors from building commands or looking up keys are logged.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using Ixnotro.Core.Interfaces;
using Ixnotro.Common.Types;
using Loggers;
using System.Windows;
using System.Threading;
using UtilsCommon;
using UtilsDisposables;
using UtilsWpf;

namespace PanelNotify.ViewModels
{
    internal class NotificationViewModel
    {
        private readonly NotificationModel _model;
        private readonly IObservableCommand<CommandModel> _executeCommand;

        public string Title =>
            _model.Title;

        public IObservable<string> ObserveData { get; }

        public IObservable<ProgressModel> ObserveProgress { get; }

        public ObservableCollection<CommandViewModel> Commands { get; }

        public IObservableCommand<CommandModel> DismissCommand { get; }

        public NotificationViewModel(NotificationModel model, IObservableCommand<CommandModel> executeCommand)
        {
            DismissCommand = new SubjectCommand<CommandModel>();

            _model = model;
            _executeCommand = executeCommand;

            // Without an execute command, Commands stays null, not empty.
            if (_executeCommand != null)
                Commands = new ObservableCollection<CommandViewModel>(
                    SafeEx.Select(_model.Commands, i => Create(i), e => LoggerEx.Log(e)));

            // For example, keys ["A","B"] where only A has the resource "Done" give "Done B".
            ObserveData =
                SafeEx.Select(_model.Data.ObserveOnSafe(SynchronizationContext.Current),
                              it => string.Join(" ", SafeEx.Select(it, GetString, e => LoggerEx.Log(e))),
                              e => LoggerEx.Log(e));

            // This is null when the model has no progress stream.
            ObserveProgress = _model.Progress?.ObserveOnSafe(SynchronizationContext.Current);
        }

        private CommandViewModel Create(CommandModel m)
        {
            return new CommandViewModel(m, _executeCommand);
        }

        private string GetString(string key)
        {
            // This returns the key itself when no resource is found or the resource is null.
            return Application.Current.TryFindResource(key)?.ToString() ?? key;
        }
    }
}
