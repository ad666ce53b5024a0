/*
 * Models the four outcomes a chart view can report: nothing, a chart legend to change, one to set,
 * or one to remove. Instances are built only through the static factory methods and consumed
 * through Match, which calls the handler for the case the value carries. Merge joins any number of
 * result streams and filters out skip values. Streams that only cause side effects can join the
 * same merge without emitting downstream.
 */
using System;
using System.Reactive.Linq;
using Ixnotro.Storage.Configs;

namespace Ixnotro.Storage.Ui.Results
{
    internal class ChartViewModel
    {
        public abstract class Result
        {
            /// <summary>
            /// All three handlers take the same legend type, so the compiler cannot catch a call
            /// site that passes them in the wrong order. Order is change, set, remove, and each
            /// subclass relies on it by position.
            /// </summary>
            public abstract T Match<T>(Func<StatisticsChartLegendModel, T> changeChart,
                Func<StatisticsChartLegendModel, T> setChart, Func<StatisticsChartLegendModel, T> remChart);

            public static IObservable<ChartViewModel.Result> Merge(
                params IObservable<ChartViewModel.Result>[] param)
            {
                // Skip values are removed by a type test, so subscribers see only change, set or
                // remove results. A null item would still pass, since null is not a SkipResult.
                return Observable.Merge(param).Where(it => !(it is SkipResult));
            }

            public static ChartViewModel.Result SkipReturn()
            {
                return new SkipResult();
            }

            public static ChartViewModel.Result ReturnWithChangeChart(StatisticsChartLegendModel changeChart)
            {
                return new ChangeChartResult(changeChart);
            }

            public static ChartViewModel.Result ReturnWithSetChart(StatisticsChartLegendModel setChart)
            {
                return new SetChartResult(setChart);
            }

            public static ChartViewModel.Result ReturnWithRemChart(StatisticsChartLegendModel remChart)
            {
                return new RemChartResult(remChart);
            }

            public class SkipResult : ChartViewModel.Result
            {
                public override T Match<T>(Func<StatisticsChartLegendModel, T> changeChart,
                    Func<StatisticsChartLegendModel, T> setChart, Func<StatisticsChartLegendModel, T> remChart)
                {
                    // Returns default(T) without calling any handler, e.g. null for a reference
                    // type or 0 for int. A caller matching on a value taken directly from
                    // SkipReturn must expect that.
                    return default(T);
                }
            }

            public class ChangeChartResult : ChartViewModel.Result
            {
                private readonly StatisticsChartLegendModel _changeChart;

                public ChangeChartResult(StatisticsChartLegendModel changeChart)
                {
                    _changeChart = changeChart;
                }

                public override T Match<T>(Func<StatisticsChartLegendModel, T> changeChart,
                    Func<StatisticsChartLegendModel, T> setChart, Func<StatisticsChartLegendModel, T> remChart)
                {
                    // Only the first handler is called here. If the lambdas at a call site were
                    // written as set, change, remove, a change result would silently run the set
                    // logic.
                    return changeChart(_changeChart);
                }
            }

            public class SetChartResult : ChartViewModel.Result
            {
                private readonly StatisticsChartLegendModel _setChart;

                public SetChartResult(StatisticsChartLegendModel setChart)
                {
                    _setChart = setChart;
                }

                public override T Match<T>(Func<StatisticsChartLegendModel, T> changeChart,
                    Func<StatisticsChartLegendModel, T> setChart, Func<StatisticsChartLegendModel, T> remChart)
                {
                    return setChart(_setChart);
                }
            }

            public class RemChartResult : ChartViewModel.Result
            {
                private readonly StatisticsChartLegendModel _remChart;

                public RemChartResult(StatisticsChartLegendModel remChart)
                {
                    _remChart = remChart;
                }

                public override T Match<T>(Func<StatisticsChartLegendModel, T> changeChart,
                    Func<StatisticsChartLegendModel, T> setChart, Func<StatisticsChartLegendModel, T> remChart)
                {
                    // Calls the third handler only. The legend passed is the one given to
                    // ReturnWithRemChart, stored unchanged.
                    return remChart(_remChart);
                }
            }
        }
    }
}
