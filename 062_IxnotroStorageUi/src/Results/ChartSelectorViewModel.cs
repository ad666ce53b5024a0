/*
 * Models the three outcomes a chart selector can report: nothing, a chart legend to set, or a
 * chart legend to remove. Callers build values through the static factory methods and read them
 * back through Match, which calls the handler for the case the value carries. Merge combines
 * several result streams into one and drops skip values. Streams that exist only for their side
 * effects can therefore join the merge without anything reaching subscribers.
 */
using System;
using System.Reactive.Linq;
using Ixnotro.Storage.Configs;

namespace Ixnotro.Storage.Ui.Results
{
    internal class ChartSelectorViewModel
    {
        public abstract class Result
        {
            /// <summary>
            /// Each subclass overrides this to call only the handler for its own case, so a call
            /// site handles every case at once, as in r.Match(c =&gt; "set", c =&gt; "rem"). Both
            /// handlers share one signature, so swapping their order still compiles but routes
            /// cases wrongly.
            /// </summary>
            public abstract T Match<T>(Func<StatisticsChartLegendModel, T> setChart,
                Func<StatisticsChartLegendModel, T> remChart);

            public static IObservable<ChartSelectorViewModel.Result> Merge(
                params IObservable<ChartSelectorViewModel.Result>[] param)
            {
                // The type test removes only skip instances. A null item passes through, because
                // null is never a SkipResult.
                return Observable.Merge(param).Where(it => !(it is SkipResult));
            }

            public static ChartSelectorViewModel.Result SkipReturn()
            {
                return new SkipResult();
            }

            public static ChartSelectorViewModel.Result ReturnWithSetChart(StatisticsChartLegendModel setChart)
            {
                return new SetChartResult(setChart);
            }

            public static ChartSelectorViewModel.Result ReturnWithRemChart(StatisticsChartLegendModel remChart)
            {
                return new RemChartResult(remChart);
            }

            public class SkipResult : ChartSelectorViewModel.Result
            {
                public override T Match<T>(Func<StatisticsChartLegendModel, T> setChart,
                    Func<StatisticsChartLegendModel, T> remChart)
                {
                    // Calls neither handler and yields default(T): null for reference types, 0 for
                    // int, false for bool. Values from Merge never reach this, because the filter
                    // drops them first.
                    return default(T);
                }
            }

            public class SetChartResult : ChartSelectorViewModel.Result
            {
                private readonly StatisticsChartLegendModel _setChart;

                public SetChartResult(StatisticsChartLegendModel setChart)
                {
                    _setChart = setChart;
                }

                public override T Match<T>(Func<StatisticsChartLegendModel, T> setChart,
                    Func<StatisticsChartLegendModel, T> remChart)
                {
                    return setChart(_setChart);
                }
            }

            public class RemChartResult : ChartSelectorViewModel.Result
            {
                private readonly StatisticsChartLegendModel _remChart;

                public RemChartResult(StatisticsChartLegendModel remChart)
                {
                    _remChart = remChart;
                }

                public override T Match<T>(Func<StatisticsChartLegendModel, T> setChart,
                    Func<StatisticsChartLegendModel, T> remChart)
                {
                    return remChart(_remChart);
                }
            }
        }
    }
}
