/*
 * Builds the statistics window's view model out of child view models for filters, event and
 * histogram tables, heatmap and track-map images, and charts. The constructor routes each incoming
 * data stream to its child. Start then merges every child's user actions into a single Result
 * stream for the caller. Three fields link the two phases. The from and to fields are set when a
 * filter is applied and are read later by exports and by chart data. _snapshotDir is updated
 * whenever the snapshot-directory stream emits. The constructor must run on the UI thread, because
 * it captures the current synchronization context for later updates to dependency properties.
 */
using System;
using System.IO;
using System.Reactive;
using System.Reactive.Linq;
using System.Threading;
using System.Windows;
using Ixnotro.Common.Configs;
using Ixnotro.Common.Models;
using Ixnotro.Common.Types;
using Ixnotro.Common.Utils;
using Ixnotro.Communication.Common.Types;
using Ixnotro.Core.Interfaces.Records;
using Ixnotro.Storage.Configs;
using Ixnotro.Storage.Interfaces.Types;
using Ixnotro.Storage.Ui.Statistics.ViewModels.ChartViewModels;
using Ixnotro.Storage.Ui.Statistics.ViewModels.DBEventsViewModels;
using Ixnotro.Storage.Ui.Statistics.ViewModels.DBHistograms;
using Ixnotro.Storage.Ui.Statistics.ViewModels.FilterViewModels;
using Ixnotro.Storage.Ui.Statistics.ViewModels.Models;
using Loggers;
using UtilsCommon;
using UtilsDisposables;
using UtilsWpf;
using Result = Ixnotro.Storage.Ui.Results.StatisticsViewModel.Result;

namespace Ixnotro.Storage.Ui.Statistics.ViewModels
{
    internal class StatisticsViewModel : DependencyObject
    {
        /// <summary>
        /// This stays null until observeSnapDir emits, so an event export made before that point
        /// passes null as the directory.
        /// </summary>
        private string? _snapshotDir;
        /// <summary>
        /// These are dependency properties, so bindings see changes. The CLR wrappers below read
        /// and write them through GetValue and SetValue, and a DependencyObject allows those calls
        /// only on the thread that owns it.
        /// </summary>
        public static readonly DependencyProperty LoadingProperty = PropDpEx.Register("Loading");
        public static readonly DependencyProperty CloseCommandProperty = PropDpEx.Register("CloseCommand");
        public static readonly DependencyProperty ChannelNameProperty = PropDpEx.Register("ChannelName");
        public static readonly DependencyProperty HeaderProperty = PropDpEx.Register("Header");
        private readonly Id<ICoreChannelConfigModel> _channelId;

        private void Match(
            Unit close,
            Id<ICoreChannelConfigModel> requestTrackMap,
            Id<ICoreChannelConfigModel> resetTrackMap,
            Id<ICoreChannelConfigModel> requestSnapshot,
            ChanIdValueRecord<StatisticsFiltersModel> applyFilter,
            ExportEventsModel exportEventsToCsv,
            ExportHistogramsModel exportHistogramsToCsv,
            StatisticsChartLegendModel setChart,
            StatisticsChartLegendModel changeChart,
            StatisticsChartLegendModel remChart
        )
        {
        }

        public bool Loading
        {
            get => (bool) GetValue(LoadingProperty);
            set => SetValue(LoadingProperty, value);
        }

        public IObservableCommand<object?> CloseCommand
        {
            get => (IObservableCommand<object?>) GetValue(CloseCommandProperty);
            set => SetValue(CloseCommandProperty, value);
        }

        public string ChannelName
        {
            get => (string) GetValue(ChannelNameProperty);
            set => SetValue(ChannelNameProperty, value);
        }

        public string Header
        {
            get => (string) GetValue(HeaderProperty);
            set => SetValue(HeaderProperty, value);
        }

        public StatisticsFilterViewModel FilterViewModel { get; }
        public DBEventsViewModel DBEventsViewModel { get; }
        public DBHistogramsViewModel DBHistogramsViewModel { get; }
        public HeatmapImageViewModel HeatmapImageViewModel { get; }
        public TrackMapImageViewModel TrackMapImageViewModel { get; }
        public ChartViewModel ChartViewModel { get; }

        public StatisticsViewModel(
            Id<ICoreChannelConfigModel> channelId,
            IObservable<RuleModel[]> observeRules,
            IObservable<StorageEventModel[]> observeEvents,
            IObservable<ZoneHistogram[]> observeHistograms,
            IObservable<SnapshotModel> observeSnapshot,
            IObservable<SnapshotModel> observeTrackMap,
            IObservable<BitmapData> observeHeatmapImageData,
            IObservable<string> observeSnapDir,
            StorageConfigManager storageConfManager,
            IObservable<ConfigsPair<StatisticsConfigModel>> observeStatisticsConfigs
        )
        {
            // Fixed text: nothing else in this class sets Header.
            Header = "Statistics";
            _storageConfManager = storageConfManager;
            // Share lets the events and rules sources each be subscribed once, no matter how many
            // children listen to them. The chart and the event table both consume the same events
            // stream.
            var eventsSharedObservable = observeEvents.Share();
            var rulesSharedObservable = observeRules.Share();
            _channelId = channelId;

            // Start turns each execution of this command into a Close result.
            CloseCommand = new SubjectCommand<object?>();

            FilterViewModel = new StatisticsFilterViewModel(rulesSharedObservable);

            // Получаем директорию 
            DBEventsViewModel = new DBEventsViewModel(observeSnapDir.DoSafe(
                                                          it => { _snapshotDir = it; },
                                                          e => { e.Log(); }),
                                                      eventsSharedObservable);

            DBHistogramsViewModel = new DBHistogramsViewModel(observeHistograms);
            HeatmapImageViewModel = new HeatmapImageViewModel(observeSnapshot, observeHeatmapImageData);
            TrackMapImageViewModel = new TrackMapImageViewModel(observeTrackMap);

            // The events are moved onto the constructor thread's synchronization context, because
            // the Select below writes Loading, a dependency property.
            ChartViewModel = new ChartViewModel(eventsSharedObservable
                                                    .ObserveOnSafe(SynchronizationContext.Current)
                                                    .Select(it =>
                                                    {
                                                        // This clears the flag that a filter application set
                                                        // to true, which signals that the requested events
                                                        // have arrived.
                                                        Loading = false;
                                                        // The from and to values are read when each batch
                                                        // arrives, so the collection carries the range of
                                                        // the most recently applied filter.
                                                        return new DataBaseEventModelCollection(from, to, it);
                                                    },
                                                    e => e.Log()),
                                                rulesSharedObservable,
                                                observeStatisticsConfigs);
        }

        public IObservable<Result> Start(
            Id<ICoreChannelConfigModel> chanId,
            IObservable<string> observeName,
            IObservable<StorageConfigModel> observeConfig
        )
        {
            // This writes each name into ChannelName. It is merged below and mapped to SkipReturn,
            // so names keep flowing as long as the merged stream is subscribed.
            var observeNameSafe = observeName.DoSafe(it => { ChannelName = it; }, e => { e.Log(); });

            var ret =
                Result.Merge(
                    FilterViewModel
                        .Start()
                        .Select(it => it.Match
                                (model =>
                                {
                                    // Loading stays true until the next events batch reaches the
                                    // chart pipeline in the constructor.
                                    Loading = true;
                                    var applyFilter = new ChanIdValueRecord<StatisticsFiltersModel>(chanId, model);


                                    // The filter's time range is recorded here, and the event
                                    // export, the histogram export and the chart collection all
                                    // reuse it. Until a filter is applied, both fields hold the
                                    // time the view model was constructed.
                                    from = applyFilter.Value.From;
                                    to = applyFilter.Value.To;

                                    return Result.ReturnWithApplyFilter(applyFilter);
                                }
                                )),

                    DBEventsViewModel
                        .Start(chanId, observeName)
                        .Select(it => it.Match(events => { return Result.ReturnWithExportEventsToCsv(new ExportEventsModel(ChannelName, events, _snapshotDir, from, to)
                                                                                         ); })),

                    DBHistogramsViewModel
                        .Start(chanId)
                        .Select(it => it.Match(hist =>
                        {
                            // This uses the current ChannelName together with the most recently
                            // applied from and to range.
                            return Result.ReturnWithExportHistogramsToCsv(
                                new ExportHistogramsModel(ChannelName, hist, from, to)
                            );
                        })),

                    HeatmapImageViewModel
                        .Start()
                        .CombineLatestRight(observeConfig,
                                            (res, conf) => new {res, conf},
                                            "D:\\Source\\Repos\\Lorvetia\\Sources\\Lorvetia\\Storage\\Ixnotro.Storage.Ui\\Statistics\\ViewModels\\StatisticsViewModel.cs", 139)
                        .Select(it => it.res.Match<Result>(
                                    _ => Result.ReturnWithRequestSnapshot(_channelId),
                                    _ =>
                                    {
                                        // For the open-folder action, the heatmap folder is
                                        // resolved from the latest storage config and this
                                        // channel's id, then opened. The action needs no reply, so
                                        // it returns SkipReturn.
                                        string path = _storageConfManager.GetHeatMapPath(it.conf, chanId.Value);
                                        OpenFolder(path);

                                        return Result.SkipReturn();
                                    },
                                    jpg =>
                                    {
                                        // Saving uses the same folder as opening, so a saved JPEG
                                        // appears where the open action looks.
                                        string path = _storageConfManager.GetHeatMapPath(it.conf, chanId.Value);
                                        SaveImage(path, jpg);

                                        return Result.SkipReturn();
                                    }),
                                _ => _.Log()),

                    TrackMapImageViewModel
                        .Start()
                        .CombineLatestRight(observeConfig,
                                            (res, conf) => new {res, conf},
                                            "D:\\Source\\Repos\\Lorvetia\\Sources\\Lorvetia\\Storage\\Ixnotro.Storage.Ui\\Statistics\\ViewModels\\StatisticsViewModel.cs", 156)
                        .Select(it => it.res.Match(
                                    _ => Result.ReturnWithRequestTrackMap(_channelId),
                                    _ => Result.ReturnWithResetTrackMap(_channelId),
                                    _ =>
                                    {
                                        // Track-map images follow the heatmap pattern, but use the
                                        // config manager's track-map folder. This child also has a
                                        // reset action, which becomes its own result.
                                        string path = _storageConfManager.GetTrackMapPath(it.conf, chanId.Value);
                                        OpenFolder(path);

                                        return Result.SkipReturn();
                                    },
                                    jpg =>
                                    {
                                        string path = _storageConfManager.GetTrackMapPath(it.conf, chanId.Value);
                                        SaveImage(path, jpg);

                                        return Result.SkipReturn();
                                    })),

                    ChartViewModel
                        .Start()
                        .Select(it => it.Match(
                                    _ => Result.ReturnWithChangeChart(_),
                                    _ => Result.ReturnWithSetChart(_),
                                    _ => Result.ReturnWithRemChart(_)
                                )),


                    observeNameSafe.Select(_ => Result.SkipReturn()),

                    // нажатие на крестик
                    CloseCommand.Select(_ => Result.ReturnWithClose(Unit.Default))
                );
            return ret;
        }

        /// <summary>
        /// from and to default to the construction time and are overwritten on each filter
        /// application.
        /// </summary>
        private DateTime from = DateTime.Now;

        private DateTime to = DateTime.Now;
        private readonly StorageConfigManager _storageConfManager;

        /// <summary>
        /// The folder is created first so that the write has a target. Any failure is logged and
        /// swallowed, so a failed save does not end the merged Result stream.
        /// </summary>
        private void SaveImage(string folder, byte[] jpg)
        {
            try
            {
                Directory.CreateDirectory(folder);
                // The name uses the two-digit year, month and day, then hours, minutes and seconds
                // separated by dashes, which avoids colons in file names. The name has one-second
                // resolution, so two saves in the same second get the same name.
                string file = DateTime.Now.ToString("yy-MM-dd HH-mm-ss") + ".jpg";
                ImageUtil.SaveImage(folder, file, jpg);
            }
            catch (Exception e)
            {
                e.Log();
            }
        }

        /// <summary>
        /// The directory is created before it is opened, so the first open on a fresh configuration
        /// finds a folder. Exceptions are logged and not rethrown.
        /// </summary>
        private void OpenFolder(string path)
        {
            try
            {
                Directory.CreateDirectory(path);
                // The folder path is handed directly to Process.Start to open it.
                System.Diagnostics.Process.Start(path);
            }
            catch (Exception e)
            {
                e.Log();
            }
        }
    }
}
