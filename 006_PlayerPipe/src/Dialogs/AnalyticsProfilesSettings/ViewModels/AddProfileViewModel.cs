/*
 * Backs the add-profile dialog, with Path and Name as dependency properties and apply, cancel and
 * choose-file commands. Start merges the command clicks with file picks and name edits into one
 * stream of results. File picks and name edits come out as skip results, but they re-run the check
 * that enables Apply.
 */
using System;
using System.IO;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using System.Windows;
using UtilsCommon;
using UtilsDisposables;
using UtilsWpf;
using Loggers;
using Result = Player.Results.AddProfileViewModel.Result;
using Player.Pipe.Dialogs.AnalyticsProfilesSettings.Model;

namespace Player.Pipe.Dialogs.AnalyticsProfilesSettings.ViewModels
{
    class AddProfileViewModel : DependencyObject
    {
        public static readonly DependencyProperty PathProperty = PropDpEx.Register("Path");
        public static readonly DependencyProperty NameProperty = PropDpEx.Register("Name");


        public string Path
        {
            get => (string)GetValue(PathProperty);
            set => SetValue(PathProperty, value);
        }

        public string Name
        {
            get => (string)GetValue(NameProperty);
            set => SetValue(NameProperty, value);
        }

        public IObservableCommand<object> ApplyCommand { get; }
        public IObservableCommand<object> CancelCommand { get; }
        public IObservableCommand<object> ChooseFileCommand { get; }
        public AddProfileViewModel()
        {
            ApplyCommand = new SubjectCommand<object>();
            CancelCommand = new SubjectCommand<object>();
            ChooseFileCommand = new SubjectCommand<object>();
        }


        /// <summary>
        /// The observable passed in delivers files picked by the presenter. Both side-effect
        /// streams are merged in so they are subscribed together with the commands.
        /// </summary>
        public IObservable<Result> Start(IObservable<PresetInfoModel> observeFilePath)

        {
            var fileObs = observeFilePath.DoSafe(p =>
            {
                Path = p.Path;
                // A name the user already typed is kept. The file's name is used only when the
                // field is blank.
                if (string.IsNullOrWhiteSpace(this.Name))
                {
                    this.Name = p.Name;
                }

               Validate();
            }, e => LoggerEx.Log(e));

            var nameObs = FrameworkElementEx.FromDependencyProperty<string>(this, NameProperty).DoSafe(_=> Validate(), e => LoggerEx.Log(e));

            return
                Result.Merge(
                    CancelCommand.Select(_ => Result.ReturnWithCancel(Unit.Default)),
                    ApplyCommand.Select(_ => Result.ReturnWithApply(new PresetInfoModel(this.Name, Path))),
                    ChooseFileCommand.Select(_ => Result.ReturnWithChooseFile(Unit.Default)),
                    fileObs.Select(_ => Result.SkipReturn()),
                    nameObs.Select(_ => Result.SkipReturn())
                );
        }

        /// <summary>
        /// Apply is enabled only for a non-blank name and an existing file. For example, Name
        /// "Lobby" with an unset or missing Path leaves it disabled, since File.Exists returns
        /// false for both.
        /// </summary>
        private void Validate()
        {
            ApplyCommand.SetCanExecute(
                !string.IsNullOrWhiteSpace(Name)
                && File.Exists(Path));
        }

        void Match(Unit cancel, PresetInfoModel apply, Unit chooseFile)
        {

        }
    }
}
