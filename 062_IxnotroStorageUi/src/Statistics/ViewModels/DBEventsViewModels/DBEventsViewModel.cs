/*
 * Turns each batch of stored events into a time-ordered list of row view models, and offers an
 * export command that hands back the batch currently shown. Start wires the pipeline: each batch
 * is sorted, remembered in _shownEvents, mapped to rows and applied to Events on the captured
 * synchronization context. The returned stream merges export requests with one skip result per
 * batch.
 */
using System;
using System.IO;
using System.Linq;
using System.Reactive.Linq;
using System.Threading;
using System.Windows;
using Ixnotro.Common.Types;
using Ixnotro.Storage.Interfaces.Types;
using Loggers;
using UtilsCommon;
using UtilsDisposables;
using UtilsWpf;
using Result = Ixnotro.Storage.Ui.Results.DBEventsViewModel.Result;

namespace Ixnotro.Storage.Ui.Statistics.ViewModels.DBEventsViewModels
{
    internal class DBEventsViewModel : DependencyObject
    {
        private IObservable<StorageEventModel[]> _observeEvents;
        private IObservable<string> _observeSnapDir;
        /// <summary>
        /// This starts empty and is only ever replaced by ToArray results, so export never receives
        /// null.
        /// </summary>
        private StorageEventModel[] _shownEvents = new StorageEventModel[0];

        public ObservableRangeCollection<EventViewModel> Events { get; }

        public SubjectCommand<object> ExportCommand { get; }

        public DBEventsViewModel(IObservable<string> observeSnapDir, 
            IObservable<StorageEventModel[]> observeEvents
            )
        {
            _observeEvents = observeEvents;
            _observeSnapDir = observeSnapDir;

            ExportCommand = new SubjectCommand<object>();
            Events = new ObservableRangeCollection<EventViewModel>();
        }

        public IObservable<Result> Start(Id<ICoreChannelConfigModel> channelId, IObservable<string> channelName)
        {
            // SynchronizationContext.Current is read when Start runs, so call Start on the thread
            // that owns Events for updates to land there. Events is filled only as h runs, and h
            // is reached only through the returned stream.
            var h =
                    _observeEvents
                        .Select(ev =>
                        {
                            // This stays lazy and joins each emitted snapshot directory with the
                            // channel id; for example, "snaps" and "7" give "snaps\7" on Windows.
                            var dir = _observeSnapDir.Select(it => Path.Combine(it, channelId.Value));
                            // Export sends the batch shown, in the same order.
                            _shownEvents = ev.OrderBy(i => i.EventTime).ToArray();
                            return _shownEvents
                                .Select(e => new EventViewModel(e, dir, channelName), e => e.Log())
                                ;
                        }, e => Logger.Log(e))
                        .ObserveOnSafe(SynchronizationContext.Current)
                        .DoSafe(evmodels =>
                        {
                            // Each batch replaces the list wholesale, and export is enabled only
                            // while at least one row is shown.
                            Events.Clear();
                            Events.AddCollection(evmodels.ToArray());
                            ExportCommand.SetCanExecute(Events.Count > 0);
                        }, e => e.Log())
                        ;
            // _shownEvents is read at the moment export fires, so it always reflects the latest
            // batch.
            return
                Result.Merge(
                    ExportCommand
                        .Select(_ => Result.ReturnWithExport(_shownEvents)),
                    h.Select(_ => Result.SkipReturn())
                );
        }

        private void Match(StorageEventModel[] export)
        {
        }
    }
}
