/*
 * Drives the statistics chart area. It keeps a legend collection in step with the configured chart
 * list and picks the time granularity and axis label format from the span of the loaded events. It
 * also turns legend and selector actions into chart results. Each legend update signals a subject,
 * and that signal, combined with the latest event collection, triggers a refresh. Buffer is a
 * static helper that counts items per chart in fixed time windows.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using System.Threading;
using System.Windows;
using Ixnotro.Common.Configs;
using Ixnotro.Common.Models;
using Ixnotro.Communication.Common.Types;
using Ixnotro.Storage.Configs;
using Ixnotro.Storage.Ui.Results;
using Ixnotro.Storage.Ui.Statistics.ViewModels.Models;
using Loggers;
using UtilsCommon;
using UtilsDisposables;
using UtilsWpf;
using ChartResults = Ixnotro.Storage.Ui.Results.ChartViewModel;

namespace Ixnotro.Storage.Ui.Statistics.ViewModels.ChartViewModels
{
    internal class ChartViewModel : DependencyObject
    {
        public static readonly DependencyProperty GranularityProperty =
            PropDpEx.Register<GranularityTypesModel, ChartViewModel>(nameof(Granularity));

        public static readonly DependencyProperty ChartsAxisLabelFormatProperty =
            PropDpEx.Register<string, ChartViewModel>(nameof(ChartsAxisLabelFormat));

        private readonly IObservable<DataBaseEventModelCollection> _observeEvents;
        private readonly IObservable<StatisticsChartLegendModel[]> _observeCharts;
        private readonly UtilsWpf.SubjectCommand<Unit> _subjChartCreated;

        private void Match(
            StatisticsChartLegendModel   changeChart,
            StatisticsChartLegendModel   setChart,
            StatisticsChartLegendModel remChart)
        {

        }

        public GranularityTypesModel Granularity
        {
            get => (GranularityTypesModel) GetValue(GranularityProperty);
            set => SetValue(GranularityProperty, value);
        }

        public string ChartsAxisLabelFormat
        {
            get => (string) GetValue(ChartsAxisLabelFormatProperty);
            set => SetValue(ChartsAxisLabelFormatProperty, value);
        }

        public UtilsWpf.ObservableRangeCollection<ChartItemLegendViewModel> ChartLItemsLegendCollection { get; }

        public ChartSelectorViewModel ChartSelectorViewModel { get; }

        public IObservableCommand<ChartItemLegendViewModel> RemoveChartCommand { get; }

        public IObservableCommand<ChartItemLegendViewModel> SwitchHiddenChartCommand { get; }


        public ChartViewModel(
            IObservable<DataBaseEventModelCollection> observeEvents,
            IObservable<RuleModel[]> observeRules, 
            IObservable<ConfigsPair<StatisticsConfigModel>> observeStatConf
        )
        {
            Granularity = GranularityTypesModel.Hour;
            _observeEvents   = observeEvents;
            // A statistics config passes only when IsNotEquals reports its chart list as changed.
            // A first config with no Previous always passes.
            _observeCharts = observeStatConf.Where(i => IsNotEquals(i.Current.StatisticsCharts,  i.Previous?.StatisticsCharts)).Select(it => it.Current.StatisticsCharts).ObserveOnSafe(SynchronizationContext.Current);
            _subjChartCreated = new UtilsWpf.SubjectCommand<Unit>();
            ChartSelectorViewModel = new ChartSelectorViewModel(observeRules, _observeCharts);
            ChartLItemsLegendCollection = new UtilsWpf.ObservableRangeCollection<ChartItemLegendViewModel>();
            RemoveChartCommand = new  UtilsWpf.SubjectCommand<ChartItemLegendViewModel>();
            SwitchHiddenChartCommand = new UtilsWpf.SubjectCommand<ChartItemLegendViewModel>();
        }

        /// <summary>
        /// Arrays of different lengths count as changed. For arrays of equal length, the result is
        /// true only when the join reports items both to add and to remove; for example, two charts
        /// where one is replaced by another give one add and one remove, which is true.
        /// </summary>
        private bool IsNotEquals(StatisticsChartLegendModel[] current, StatisticsChartLegendModel[] previous)
        {
            if (previous == null)
                return true;
            if (current.Length != previous.Length)
                return true;
            var updates = current.UpdateJoin(previous, i => i, i => i);
            return updates.ToAdd.Count != 0 && updates.ToRemove.Count != 0;
        }

        public IObservable<ChartResults.Result> Start()
        {
            // Share lets both the merged skip result and any other subscriber run the legend
            // update only once per chart list. A null list is treated as empty, so the join
            // removes every existing legend item.
            var chartsChanged = _observeCharts.Select(it => it ?? new StatisticsChartLegendModel[0]).DoSafe(it =>
            {
                // Legend items are keyed by RuleId and EventType, and incoming chart models by
                // SourceId and EventType, so a chart with the same source and event type keeps its
                // existing legend item.
                var updates = ChartLItemsLegendCollection.UpdateJoin(it, i => $"{i.RuleId}{i.EventType}", i => $"{i.SourceId}{i.EventType}");
                ChartLItemsLegendCollection.AddRange(updates.ToAdd.Select(ch =>
                {
                    string eventtype = ((EventTypeModels)ch.EventType).ToString();
                    return new ChartItemLegendViewModel(ch.SourceId, ch.SourceName, ch.EventType, eventtype, !ch.Enabled, RemoveChartCommand, SwitchHiddenChartCommand);
                }));
                updates.ToRemove.ForEach(i =>
                {
                    var items = ChartLItemsLegendCollection.Where(c => c.RuleId == i.RuleId && c.EventType == i.EventType).ToArray();
                    ChartLItemsLegendCollection.RemoveCollection(items);
                }, e => e.Log());
                // Each legend update fires this signal, and the signal lets chartsRefresh
                // recompute with the latest events. Until the first chart list arrives, no refresh
                // runs.
                _subjChartCreated.OnNext(Unit.Default);
            }, e => e.Log()).Share();

            var chartsRefresh = _observeEvents.CombineLatest(_subjChartCreated, (e, _) => e).ObserveOnSafe(SynchronizationContext.Current).DoSafe(UpdateCharts, e => e.Log());

            // The model's enabled flag is the inverse of IsHidden, so removing a hidden chart
            // sends it as disabled.
            var chartRemoved = RemoveChartCommand.Select(it => ChartResults.Result.ReturnWithRemChart(new StatisticsChartLegendModel(it.RuleId, it.RuleName, it.EventType, !it.IsHidden)), e => e.Log());
            var switchHideChart = SwitchHiddenChartCommand.Select(it =>
            {
                // Hidden state is flipped before the model is built, so the result carries the new
                // state. For example, a hidden chart becomes shown and is sent with the enabled
                // flag true.
                it.IsHidden = !it.IsHidden;
                return ChartResults.Result.ReturnWithChangeChart(
                    new StatisticsChartLegendModel(it.RuleId, it.RuleName, it.EventType, !it.IsHidden));
            }, e => e.Log());

            var chartsSelector = ChartSelectorViewModel.Start().Select(it => it.Match(
                    ChartResults.Result.ReturnWithSetChart,
                    ChartResults.Result.ReturnWithRemChart
                ));

            return ChartResults.Result.Merge(
                chartRemoved,
                switchHideChart,
                chartsRefresh.Select(_ => ChartResults.Result.SkipReturn()),
                chartsChanged.Select(_ => ChartResults.Result.SkipReturn()),
                chartsSelector
            );
        }

        private void UpdateCharts(DataBaseEventModelCollection it)
        {
            // A span over 90 days gives Month with "MMM" labels. A span from just over 30 days up
            // to 90 gives Day. A span of 30 days or less gives Hour. For example, a span of 45
            // days gives Day with the culture's month-day pattern, and exactly 30 days gives Hour.
            var timeRange  = it.To - it.From;

            if (timeRange > TimeSpan.FromDays(90))
            {
                Granularity = GranularityTypesModel.Month;
                ChartsAxisLabelFormat = "MMM";
            }
            else if (timeRange > TimeSpan.FromDays(30))
            {
                Granularity = GranularityTypesModel.Day;
                ChartsAxisLabelFormat = CultureInfo.CurrentCulture.DateTimeFormat.MonthDayPattern;
            }
            else
            {
                Granularity = GranularityTypesModel.Hour;
                ChartsAxisLabelFormat = CultureInfo.CurrentCulture.DateTimeFormat.ShortTimePattern;
            }

            // Raising the collection change makes bound charts redraw with the new granularity and
            // label format, even though no items changed.
            ChartLItemsLegendCollection.NotifyCollectionChanged();

        }

        private class RuleStats
        {
            public DateTime Chunk { get; set; }

            public int Quantity { get; set; }

            public string SeriesName { get; set; }
        }

        /// <summary>
        /// Counts source items per chart id in consecutive windows of the given minutes, starting
        /// at from, and yields one dictionary per window with a "time" entry for the window start.
        /// The source must be in time order. Any item earlier than the current window's end counts
        /// in that window, and an id missing from charts makes the dictionary indexer throw.
        /// </summary>
        public static IEnumerable<Dictionary<string, int>> Buffer<T>(
            IEnumerable<T> source,
            string[] charts,
            Func<T, DateTime>  getTime,
            Func<T, string> getId,
            DateTime from,
            int  minutes)
        {
            var  buff = TimeSpan.FromMinutes(minutes);
            var dict = charts.ToDictionary(i => i, i => 0);
            // The "time" entry is the GetPosix value of the window start in local time, stored in
            // the same dictionary as the chart counts.
            dict["time"] = from.ToLocalTime().GetPosix();
            var    to = from + buff;
            foreach (var it in source)
            {
                var time = getTime(it);

                if (time < to)
                {
                    var id = getId(it);
                    dict[id]++;
                    dict["time"] = from.ToLocalTime().GetPosix();
                }
                else
                {
                    // A gap longer than one window moves forward to the window holding the item,
                    // so the item is counted there and empty windows in between are not emitted.
                    yield return dict;
                    dict   = charts.ToDictionary(i => i, i => 0);
                    // With from 10:00 and 60 minutes, an item at 13:20 advances the window through
                    // 11:00 and 12:00 to 13:00 and is counted there. The check on buff stops this
                    // loop from running forever when minutes is zero or negative.
                    do
                    {
                        from += buff;
                        to = from + buff;
                    } while (time >= to && buff > TimeSpan.Zero);

                    var id = getId(it);
                    dict[id]++;
                    dict["time"] = from.ToLocalTime().GetPosix();
                }
            }

            // The dictionary always holds the "time" entry, so the last window is always emitted.
            // An empty source gives one row of zeros stamped with from.
            if (dict.Count > 0)
            {
                dict["time"] = from.ToLocalTime().GetPosix();
                yield return dict;
            }
        }
    }
}
