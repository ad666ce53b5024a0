/*
 * WPF view model that exposes a time filter, a has-records flag and a horizontal thumbnail list as
 * dependency properties, and turns list events and its own commands into one stream of Result
 * values. Start wires everything: incoming filters update TimeFilter on their way to the list,
 * list visibility updates drive HasRecords, and list outcomes plus the open-archive and delete
 * commands become Results. Nothing runs until that merged stream is subscribed, and when it ends
 * the list view model is set to null, so the delegating members below depend on it.
 */
using System;
using System.Linq;
using System.Reactive.Linq;
using System.Windows;
using Ixnotro.Common.Ui.Control.ArchivePlayer.Models;
using Ixnotro.Common.Ui.Control.VideoFilesList;
using Ixnotro.Common.Ui.Control.VideoFilesList.Models;
using Ixnotro.Common.Ui.Control.VideoFilesList.ViewModels;
using Loggers;
using UtilsCommon;
using UtilsDisposables;
using UtilsWpf;
using Result = VideoArchive.Results.ThumbnailsPanelViewModel.Result;

namespace VideoArchive.ViewModels
{
    class ThumbnailsPanelViewModel : DependencyObject 
    {
        #region initialize
        public static readonly DependencyProperty TimeFilterProperty = PropDpEx.Register<ThumbnailsPanelViewModel,
            DateFilterModel>(nameof(TimeFilter));

        public static readonly DependencyProperty HasRecordsProperty = PropDpEx.Register<ThumbnailsPanelViewModel,
            bool>(nameof(HasRecords));

        public static readonly DependencyProperty HorizontalListViewModelProperty = PropDpEx.Register<ThumbnailsPanelViewModel,
            HorizontalListViewModel>(nameof(HorizontalListViewModel));

        #endregion initialize



        #region settingss
        public HorizontalListViewModel HorizontalListViewModel
        {
            get { return (HorizontalListViewModel)GetValue(HorizontalListViewModelProperty); }
            set { SetValue(HorizontalListViewModelProperty, value); }
        }


        public DateFilterModel TimeFilter
        {
            get { return (DateFilterModel)GetValue(TimeFilterProperty); }
            set { SetValue(TimeFilterProperty, value); }
        }

        public bool HasRecords
        {
            get { return (bool)GetValue(HasRecordsProperty); }
            set { SetValue(HasRecordsProperty, value); }
        }

        #endregion settings

        #region cmd
        private void Match(string showInFolder, ArchiveFileDescriptor select,string[] delete , string openFolder)
        {
         
        }

        public IObservableCommand<object> DeleteMultipleCommand { get; }
        public IObservable<bool> ToggleModeCommand { get; }
        public IObservable<object> OpenArchiveCommand { get; }

        #endregion cmd






        #region initialize


        /// <summary>
        /// Commands and the list view model are created here so that Start can subscribe to them;
        /// the toggle command is constructed with false and is passed to the list as its mode
        /// input.
        /// </summary>
        public ThumbnailsPanelViewModel()
        {
            DeleteMultipleCommand = new SubjectCommand<object>();

            OpenArchiveCommand = new SubjectCommand<object>(); ;
            ToggleModeCommand = new SubjectCommand<bool>(false);


            HorizontalListViewModel = new HorizontalListViewModel();

            
        }


        public IObservable<Result> Start(IArchiveDataProvider archProvider, IObservable<string> observeRecordingsPath, IObservable<DateFilterModel> observeTimeFilter, 
            IObservable<Ixnotro.Storage.Interfaces.Types.StorageEventModel> observeBringToRecord)
        {
            // Each filter is copied into TimeFilter as a side effect before the list receives it;
            // errors are logged by the handler.
            var timeFilter = observeTimeFilter.DoSafe(model => TimeFilter = model, e => e.Log());
            // HasRecords becomes true only when the visible set is non-null and has at least one
            // item, so null and empty both give false.
            var hasRecords = HorizontalListViewModel.ObserveUpdateVisible.DoSafe(it => HasRecords = it?.Any() == true, e => e.Log());

            
            // Null bring-to-record events are dropped and the rest reduced to the recording file
            // name; list outcomes then map to select, skip, delete (paths of all given files) or
            // show-in-folder (the descriptor's path).
            var showFiles = HorizontalListViewModel.Start(observeRecordingsPath, timeFilter,
                ToggleModeCommand,
                observeBringToRecord.Where(i => i != null).Select(i => i.Recording.FileName, e => e.Log()), archProvider)
                .Select(it => it.Match(
                    select => Result.ReturnWithSelect(select),
                    file => Result.SkipReturn(),
                    files => Result.ReturnWithDelete(files.Select(i => i.Path).ToArray()),
                    item => Result.ReturnWithShowInFolder(item.Descriptor.Path)
                ));




            // Each open-archive press yields a one-value lookup of the recordings path; the Switch
            // in the merge drops a still-pending lookup when a newer press arrives.
            var openArc = OpenArchiveCommand.Select(_ => observeRecordingsPath.Take(1));

            // A null IsAllMarked is treated as true, enabling delete; the cast holds because the
            // constructor creates DeleteMultipleCommand as a SubjectCommand.
            var observeAllMarked = FrameworkElementEx.FromDependencyProperty<bool?>(HorizontalListViewModel, HorizontalListViewModel.IsAllMarkedProperty)
                .DoSafe(it => ((SubjectCommand<object>)DeleteMultipleCommand).SetCanExecute(it ?? true), e => e.Log());


            // Side-effect streams are mapped to SkipReturn so they stay subscribed within the
            // merge; the delete command reads MarkedVideos at press time, so two marked videos
            // give one ReturnWithDelete carrying both paths.
            return Result.Merge(
                    hasRecords.Select(_ => Result.SkipReturn()),

                    openArc.Switch().Select(folder => Result.ReturnWithOpenFolder(folder)),

                    observeAllMarked.Select(_ => Result.SkipReturn()),
                    DeleteMultipleCommand.Select(_ => Result.ReturnWithDelete(HorizontalListViewModel.MarkedVideos.Select(i => i.Path).ToArray())),
                    showFiles

                    )
                .FinallySafe(
                   () =>
                   {
                       HorizontalListViewModel = null;
                   }, e => e.Log());
        }

        #endregion initialize

        #region external
        /// <summary>
        /// Delegates to the list view model, which is only set between construction and the end of
        /// Start's stream.
        /// </summary>
        public ArchiveFileDescriptor GetItemForPath(string path) => HorizontalListViewModel.GetItemForPath(path);

        public void UpdateDuration(MediaDurationModel model) => HorizontalListViewModel.UpdateDuration(model);

        #endregion external
    }
}
