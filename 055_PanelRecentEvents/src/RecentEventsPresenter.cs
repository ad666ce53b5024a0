/*
 * Runs the recent-events panel. Start shows the view, empties the snapshot folder in the
 * background, and turns the engine's channel collection into per-channel storage managers and a
 * stream of filtered event models for the view model. Each channel's events are paired with its
 * permission value, which sets how many events are kept, and are filtered by the event types in
 * the current config. Each result from the view model opens a settings dialog whose choices go
 * back to the config manager, and config changes are pushed to the engine. The view model, config
 * manager and subscriptions sit in one composite track that is disposed when the returned sequence
 * ends.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading;
using System.Windows;
using Ixnotro.Common.Configs;
using Ixnotro.Common.Models;
using Ixnotro.Common.Types;
using Ixnotro.Common.Ui.Control.Dialogs;
using Ixnotro.Common.Ui.Interfaces;
using Ixnotro.Core.Interfaces;
using Loggers;
using PanelRecentEvents.Config;
using PanelRecentEvents.Models;
using PanelRecentEvents.RecentEventsStorage;
using PanelRecentEvents.ViewModels;
using UtilsCommon;
using UtilsDisposables;
using DispatcherSynchronizationContext = System.Windows.Threading.DispatcherSynchronizationContext;

namespace PanelRecentEvents {
    public class RecentEventsPresenter {
        /// <summary>
        /// Per-channel event limits, chosen by GetEventsCount from the channel permission value.
        /// </summary>
        private const int PayedCount = 500;
        private const int UnpayedCount = 30;

        private readonly ILorvetiaService _service;
        private readonly IScheduler _ctx;

        private void Match(Unit dummy)
        {

        }

        public RecentEventsPresenter(ILorvetiaService service, IScheduler ctx) {
            _service = service;
            _ctx = ctx;
        }

        public IObservable<Results.RecentEventsPresenter.Result> Start(IContentPresenter iPresenter) {
            var disp = new CompositeTrack();

            var view = new Views.RecentEventsControl();
            var viewModel = disp.AddNew(new RecentEventsViewModel());
            view.DataContext = viewModel;

            // Shared list of storage managers. It is changed in the pipeline on _ctx and handed on
            // as the same list through Observable.Return, so later lookups see its current
            // contents.
            var storageManagers = new List<RecentEventsStorageManager>();
            // Holds the current settings-dialog subscription, so opening the dialog again replaces
            // the earlier one.
            var settingsDisposable = disp.AddNew(new SerialTrack());

            var confManager = disp.AddNew(RecentEventsConfigManager.Get());

            var snapPath = confManager.RecentEventsSnapshotPath();

            iPresenter.ShowView(view);

            var engine = _service.GetEngine();

            // For each channel collection, every channel gives one returned analytics model and
            // then live updates. These are combined into a dictionary keyed by channel id, and
            // Switch drops the subscriptions for the previous collection.
            var observAnalyt = engine.ObserveCollectionChanged
                .Select(i => i.Select(c => c.ReturnAnalyticsModel().Take(1).Merge(c.ObserveAnalyticsModel).Select(am =>
                    new KeyValuePair<Id<ICoreChannelConfigModel>, AnalyticsModel>(c.Id, am)), e => e.Log()).CombineLatest(),
                    e => e.Log())
                .Switch()
                .Select(td => td.ToDictionary(v => v.Key, v => v.Value));

            try {
                // The folder is created first so listing it cannot fail for lack of it. Deletion
                // runs on a new thread and logs per-file errors. A failure to create or list is
                // logged and Start continues.
                Directory.CreateDirectory(snapPath);
                var files = Directory.GetFiles(snapPath, "*.*", SearchOption.AllDirectories);
                SchedulerEx.Schedule(new NewThreadScheduler(), () => {
                    files.ForEach(File.Delete, e => e.Log());
                }, e => e.Log());
            }
            catch (Exception e) {
                LoggerEx.Log(e);
            }

            // Applies the enabled event types to the engine on the dispatcher context each time
            // the config changes. The subscription lives until disp is disposed.
            confManager.ObserveConfig.ObserveOnSafe(new DispatcherSynchronizationContext()).Subscribe(cnf => {
                engine.SetRecentEventsTypes(cnf.Current.EventTypes);
                
            }, e => e.Log(), disp);

            var eventModels = engine.ObserveCollectionChanged.ObserveOnSafe(_ctx).DoSafe(it => {
                // Diffs managers against channels by Id: managers of vanished channels are removed
                // and new channels get a manager rooted at snapPath.
                var id = storageManagers.UpdateJoin(it, i => i?.Id, i => i?.Id);
                id.ToRemove.ForEach(m => storageManagers.Remove(m), e => e.Log());
                id.ToAdd.ForEach(i => storageManagers.Add(new RecentEventsStorageManager(i, snapPath, _ctx)), e => e.Log());
            }, e => e.Log())
                .Select(it => it.Select(i => i.ObserveEvents.CombineLatestRight(i.ObserveChanelPermission,
                        (events, perm) => new {events, perm})
                    .ObserveOnSafe(_ctx).Select(e => new {channel = i, count = GetEventsCount(e.perm), e.events}, e => e.Log()), e => e.Log())
                    .Merge(), e => e.Log())
                .Switch()
                .CombineLatestRight(Observable.Return(storageManagers),
                    (events, managers) => new {events.events, events.count, events.channel, managers})
                .CombineLatestRight(confManager.ObserveConfig.Select(i => i.Current).ObserveOnSafe(_ctx),
                    (e, conf) => new {e.events, e.count, e.channel, e.managers, conf})
                .Select(it => {
                    // Join keeps only events whose type appears in the config and keeps the order
                    // of Events. A type listed twice in the config would yield its events twice.
                    var evOrd = it.events.Events.Join(it.conf.EventTypes, i => i.EventType, i => i, (e, c) => e)
                        .ToArray();

                    return new {it.managers, evOrd, it.events.RecordingPath, it.events.RecordingName, it.events.RecentSnapshotName, it.count, it.channel};
                }, e => e.Log())
                .Where(it => it.evOrd.Length > 0, e => e.Log())
                .DoSafe(it => { it.managers.FirstOrDefault(i => i.Id == it.channel.Id)?.ClearMaxCount(it.count); }, e => e.Log())
                .Select(it => new EventsModel(it.evOrd, it.RecentSnapshotName, it.channel.Id, it.channel.ObserveName, it.count), e => e.Log())
                ;

            // Replays the snapshot path to any later subscriber of the view model.
            var snap = new ReplaySubject<string>(1);
            snap.OnNext(snapPath);

            // Observed on the synchronization context that is current when Start runs, and shared
            // with replay so late subscribers get the last value.
            var useMetricUnits = _service.GetEngine().ObserveGlobalConfig.Select(i => i.UseMetricUnits, e => e.Log())
                .ObserveOn(SynchronizationContext.Current).ReplayShare();

            var views = viewModel.Start(snap, eventModels, useMetricUnits, observAnalyt, _ctx)
                    .Select((Results.RecentEventsViewModel.Result it) =>
                        it.Match(_ => {
                            // Clearing first disposes any earlier dialog subscription before the
                            // new one is assigned.
                            settingsDisposable.Disposable = null;
                            settingsDisposable.Disposable = ShowSettings(iPresenter, confManager);
                            return Results.RecentEventsPresenter.Result.SkipReturn();
                        }));

            return Results.RecentEventsPresenter.Result.Merge(views).FinallySafe(() => {
                disp.Dispose(e => e.Log());
            }, e => e.Log());
        }

        private void SyncStorage(List<RecentEventsStorageManager> storages, IVideoChannel[] channels, string snapPath) {
            // Same diff as in Start. A null channel array counts as empty and removes every
            // manager, and null channels are skipped.
            var id = storages.UpdateJoin(channels ?? new IVideoChannel[0], i => i.Id, i => i.Id);
            id.ToRemove.ForEach(m => storages.Remove(m), e => e.Log());

            id.ToAdd.Where(i => i != null).ForEach(i => {
                var m = new RecentEventsStorageManager(i, snapPath, _ctx);
                storages.Add(m);
            }, e => e.Log());
        }

        private int GetEventsCount(int i) {
            // Only bit 30 of the permission matters. For example, 0x40000000 gives 500 and 0 gives
            // 30. The masked value is either 0 or 1<<30, so "<= 0" means the bit is clear.
            if ((i & (1 << 30)) <= 0) {
                return UnpayedCount;
            }

            return PayedCount;
        }

        private IDisposable ShowSettings(IContentPresenter iPresenter, RecentEventsConfigManager confManager) {
            // Takes the current config once and shows the modal on the caller's synchronization
            // context. Exceptions inside are logged, not rethrown.
            return confManager.ObserveConfig.Select(i => i.Current)
                .Take(1).ObserveOnSafe(SynchronizationContext.Current).Subscribe(conf => {
                    try {
                        var dialog = new SelectDialog {Height = 360, Width = 480};
                        dialog.Title = Application.Current.TryFindResource("RecentEvents")?.ToString();
                        dialog.Caption = Application.Current.TryFindResource("EnableEvents")?.ToString();

                        // Offers every event type except the seven excluded ones, each pre-checked
                        // if it is in the current config.
                        var items = Enum.GetValues(typeof(EventTypeModels)).OfType<EventTypeModels>()
                            .Where(i => i != EventTypeModels.NonConnect)
                            .Where(i => i != EventTypeModels.UpStreamRestart)
                            .Where(i => i != EventTypeModels.RecordSaved)
                            .Where(i => i != EventTypeModels.FFRestart)
                            .Where(i => i != EventTypeModels.Alarm)
                            .Where(i => i != EventTypeModels.StabilityRestart)
                            .Where(i => i != EventTypeModels.TrimFailed)
                            .Select(et => CreateModel(et, conf)).ToArray();
                        dialog.Items = items;

                        var result = iPresenter.ShowModal<bool>(dialog);
                        // Cancelling leaves the config unchanged.
                        if (!result) {
                            return;
                        }

                        // The checked items' Data holds the enum value, so casting it back gives
                        // the new set of enabled types.
                        var evType = items.Where(i => i.Value).Select(i => i.Data).OfType<EventTypeModels>().ToArray();
                        confManager.SetRecentEventsTypes(evType);
                    }
                    catch (Exception e) {
                        e.Log();
                    }
                  
                }, e => e.Log());
        }

        private static SelectModel CreateModel(EventTypeModels eventType, RecentEventsConfigModel conf) {
            var key = eventType.ToString();
            var value = Application.Current.TryFindResource(key)?.ToString();
            // The label is the application resource keyed by the enum name, or null if there is
            // none. A null EventTypes list leaves every item unchecked.
            return new SelectModel(eventType, value, conf.EventTypes?.Any(i => i == eventType) ?? false);
        }
    }
}
