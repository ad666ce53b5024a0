/*
 * Two classes share the name RecentEventsViewModel: a Result hierarchy in the Results namespace,
 * listing what the presenter stream can emit, and the WPF view model in ViewModels. Start combines
 * incoming event models with the snapshot root and the analytics map. It turns each batch into
 * EventViewModel items added to Events, then trims that channel to its Count and disposes the
 * items it drops. The output emits ShowSettingsResult when the settings command fires. Event
 * updates map to SkipResult and are filtered out, so they only drive side effects. Items are
 * disposed through FinallySafe on that stream and again in Dispose.
 */
using PanelRecentEvents.Results  ;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using UtilsCommon;
using UtilsDisposables;
using UtilsWpf;
using static PanelRecentEvents.Results.RecentEventsViewModel.Result;
using Result = PanelRecentEvents.Results.RecentEventsViewModel.Result;
using System.Reactive.Disposables;
using System.IO;
using Ixnotro.Common.Models;
using PanelRecentEvents.Models;
using Ixnotro.Common.Types;
using Loggers;
using static Loggers.LoggerEx;
using static Loggers.Logger;


/////////////////////////////////////////
// Декларация внешнего контракта MVI Presenter
///
namespace PanelRecentEvents.Results
{
    public class RecentEventsViewModel
    {
        /// <summary>
        /// Closed set of outcomes: ShowSettingsResult carries the command signal, and SkipResult
        /// marks updates that Merge drops.
        /// </summary>
        public abstract class Result
        {
            // Декларация возвращаемых состояний MVI View

            public abstract T Match<T>(Func<Unit, T> showSettings);

            // Construct -----------------------------------------
            public static IObservable<Result> Merge(params IObservable<Result>[] param) =>
                Observable.Merge(param).Where(it => !(it is SkipResult));

            public static Result SkipReturn() => new SkipResult();
            public static Result ReturnWithShowSettings(Unit showSettings) => new ShowSettingsResult(showSettings);

            // Декларация типов состояния
            /////////////////////////////////////////
            public class SkipResult : Result
            {
                /// <summary>
                /// A skip never reaches subscribers through Merge; Match on it returns default(T)
                /// without calling the callback.
                /// </summary>
                public override T Match<T>(Func<Unit, T> showSettings) => default(T);
            }

            public class ShowSettingsResult : Result
            {
                private readonly Unit _showSettings;
                public ShowSettingsResult(Unit showSettings)
                {
                    _showSettings = showSettings;
                }

                public override T Match<T>(Func<Unit, T> showSettings) => showSettings(_showSettings);
            }
        }
    }
}
///
/////////////////////////////////////////


namespace PanelRecentEvents.ViewModels
{
    public class RecentEventsViewModel : DisposableBase
    {
        /// <summary>
        /// Holds the items of all channels mixed together; the trimming in Start filters them by
        /// ChannelId.
        /// </summary>
        public ObservableRangeCollection<EventViewModel> Events { get; }
        public IObservableCommand<Object> ShowSettingsCommand { get; }
        public IObservable<String> ObserveEventsCount { get; }

        public RecentEventsViewModel() : base()
        {
            Events = new ObservableRangeCollection<EventViewModel>();
            // Emits Events.Count as text on each change notification, so the latest value matches
            // the count after the most recent change.
            ObserveEventsCount = Events.ObserveCollectionChanged.Select(_ => Events.Count.ToString(), e => Log(e));
            ShowSettingsCommand = new SubjectCommand<Object>();
        }

        /////////////////////////////////////////
        // Имплементация MVI Model-Intent-Presenter
        internal IObservable<Result> Start(IObservable<String> snapDir, IObservable<EventsModel> observeEvents, IObservable<Boolean> obsIsMetric, IObservable<IReadOnlyDictionary<Id<ICoreChannelConfigModel>, AnalyticsModel>> obsAnalytics, IScheduler ctx)
        {
            // Models with a null event array are dropped before being paired with the latest
            // snapshot root and then the analytics map; the update runs as a DoSafe side effect.
            var f = observeEvents.Where(it => it.Events != null).CombineLatestRight(snapDir, (evModel, sDir) => new { evModel, sDir })
                .CombineLatestRight(obsAnalytics,(a, am) => new{ a.evModel, a.sDir, aModels = am })
                .DoSafe(it =>
                {
                    // Get with a null default: a channel missing from the analytics map passes a
                    // null model to each EventViewModel.
                    var amodel = it.aModels.Get(it.evModel.ChannelId, null);
                    var count = it.evModel.Count;
                    // Each item gets the root plus the channel id as its folder, the same layout
                    // RecentEventsStorageManager creates.
                    var events = it.evModel.Events.Select(e => new EventViewModel(e, amodel, Path.Combine(it.sDir, it.evModel.ChannelId.Value), it.evModel.RecentSnapshotName, it.evModel.ChannelId, obsIsMetric, it.evModel.ObserveChannelName), e => Log(e)).ToArray();

                    Events.AddCollection(events);

                    // Reversing this channel's items and skipping count keeps the last count in
                    // collection order and selects the rest. Example: 7 items with count 5 selects
                    // the first 2. A count of 0 removes every item of the channel, including those
                    // just added.
                    var toRemove = Events.Where(i => i.ChannelId == it.evModel.ChannelId).Reverse().Skip(count).ToArray();
                    Events.RemoveCollection(toRemove);
                    // Items are disposed only after they have left the collection.
                    toRemove.ForEach(i => i.Dispose(), e => Log(e));
                }, e => Logger.Log(e));

            // Runs when the output stream finishes. It copies the items before clearing so that
            // disposal does not enumerate a collection that is changing.
            var disp = Disposable.Create(() =>
            {
                var events = Events.ToArray();
                Events.Clear();
                events.ForEach(i => i.Dispose(), e => Log(e));
            });

            // Результирующий поток состояний, формируемый Intent-презентером.
            return Result.Merge(ShowSettingsCommand.Select(_ => ReturnWithShowSettings(Unit.Default)), 
                f.Select(_ => SkipReturn())).FinallySafe(()=> disp.Dispose(),e=> Log(e));
        }

        /// <summary>
        /// Only the managed path disposes the items. Whichever of this method and Start's finally
        /// runs second finds Events already empty.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (!disposing)
                return;

            var events = Events.ToArray();
            Events.Clear();
            events.ForEach(i => i.Dispose(), e => Log(e));
        }
    }
}
///
/////////////////////////////////////////
