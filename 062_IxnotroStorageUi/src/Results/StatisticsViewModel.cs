/*
 * Models the statistics view model's output as a result union with a skip case and ten payload
 * cases: close, three requests keyed by Id<ICoreChannelConfigModel>, applying a filter record, two
 * CSV exports, and three chart-legend operations. Each case is created by a static ReturnWith
 * factory, and several result streams are combined with Merge, which removes skip results. The
 * consumer dispatches with Match, supplying ten handlers in a fixed order. Every case subclass
 * stores its payload in a readonly field, and its Match override calls only the handler at its own
 * position, while SkipResult calls none.
 */
using System;
using System.Reactive;
using System.Reactive.Linq;
using Ixnotro.Common.Types;
using Ixnotro.Core.Interfaces.Records;
using Ixnotro.Storage.Configs;
using Ixnotro.Storage.Interfaces.Types;
using Ixnotro.Storage.Ui.Statistics.ViewModels.Models;
using UtilsCommon;

namespace Ixnotro.Storage.Ui.Results
{
    class StatisticsViewModel
    {
        public StatisticsViewModel()
        {
        }

        /// <summary>
        /// Adding a case means adding a factory, a parameter on the abstract Match, and the same
        /// parameter on every override, because each subclass repeats the full signature.
        /// </summary>
        public abstract class Result
        {
            #region Helper Functions

            /// <summary>
            /// Interleaves all given streams in arrival order and filters out SkipResult instances.
            /// Null items are not removed, because the type test rejects only SkipResult and its
            /// subclasses.
            /// </summary>
            public static IObservable<Result> Merge(params IObservable<Result>[] param)
                => Observable.Merge(param)
                    .Where(it => it is not SkipResult);

            #endregion

            #region Constructors

            /// <summary>
            /// Lets a producer map an input it wants to ignore to a value that Merge later drops,
            /// so that input never reaches a downstream Match.
            /// </summary>
            public static Result SkipReturn()
                => new Result.SkipResult();

            /// <summary>
            /// The Unit payload carries nothing; only the choice of case matters.
            /// </summary>
            public static Result ReturnWithClose(Unit close)
                => new Result.CloseResult(close);

            /// <summary>
            /// This factory and the next two take the same Id type. Only the factory chosen decides
            /// whether requestTrackMap, resetTrackMap or requestSnapshot runs later.
            /// </summary>
            public static Result ReturnWithRequestTrackMap(Id<ICoreChannelConfigModel> requestTrackMap)
                => new Result.RequestTrackMapResult(requestTrackMap);

            public static Result ReturnWithResetTrackMap(Id<ICoreChannelConfigModel> resetTrackMap)
                => new Result.ResetTrackMapResult(resetTrackMap);

            public static Result ReturnWithRequestSnapshot(Id<ICoreChannelConfigModel> requestSnapshot)
                => new Result.RequestSnapshotResult(requestSnapshot);

            /// <summary>
            /// The record is stored whole and passed unchanged to the applyFilter handler.
            /// </summary>
            public static Result ReturnWithApplyFilter(ChanIdValueRecord<StatisticsFiltersModel> applyFilter)
                => new Result.ApplyFilterResult(applyFilter);

            /// <summary>
            /// The export model is kept by reference and handed to the exportEventsToCsv handler as
            /// is.
            /// </summary>
            public static Result ReturnWithExportEventsToCsv(ExportEventsModel exportEventsToCsv)
                => new Result.ExportEventsToCsvResult(exportEventsToCsv);

            public static Result ReturnWithExportHistogramsToCsv(ExportHistogramsModel exportHistogramsToCsv)
                => new Result.ExportHistogramsToCsvResult(exportHistogramsToCsv);

            /// <summary>
            /// SetChart, ChangeChart and RemChart results all carry a StatisticsChartLegendModel.
            /// The case object, not the payload, tells them apart.
            /// </summary>
            public static Result ReturnWithSetChart(StatisticsChartLegendModel setChart)
                => new Result.SetChartResult(setChart);

            public static Result ReturnWithChangeChart(StatisticsChartLegendModel changeChart)
                => new Result.ChangeChartResult(changeChart);

            public static Result ReturnWithRemChart(StatisticsChartLegendModel remChart)
                => new Result.RemChartResult(remChart);

            #endregion

            #region Routes

            /// <summary>
            /// Handlers are bound by position, and several share a type: three take
            /// Id&lt;ICoreChannelConfigModel&gt; and three take StatisticsChartLegendModel.
            /// Swapping two same-typed handlers in a call still compiles but silently routes those
            /// cases to the wrong handler, so callers are best written with named arguments.
            /// </summary>
            public abstract T Match<T>(
                Func<Unit, T> close,
                Func<Id<ICoreChannelConfigModel>, T> requestTrackMap,
                Func<Id<ICoreChannelConfigModel>, T> resetTrackMap,
                Func<Id<ICoreChannelConfigModel>, T> requestSnapshot,
                Func<ChanIdValueRecord<StatisticsFiltersModel>, T> applyFilter,
                Func<ExportEventsModel, T> exportEventsToCsv,
                Func<ExportHistogramsModel, T> exportHistogramsToCsv,
                Func<StatisticsChartLegendModel, T> setChart,
                Func<StatisticsChartLegendModel, T> changeChart,
                Func<StatisticsChartLegendModel, T> remChart);

            /// <summary>
            /// With only a protected constructor, instances come from the factories or from types
            /// derived from Result, such as the nested case classes.
            /// </summary>
            protected Result()
            {
            }

            #endregion

            #region Sub-Classes

            public class SkipResult : Result
            {
                /// <summary>
                /// Calls none of the ten handlers and returns default(T). For example,
                /// Match&lt;string&gt; gives null and Match&lt;int&gt; gives 0, so a consumer of an
                /// unmerged stream must expect that value.
                /// </summary>
                public override T Match<T>(
                    Func<Unit, T> close,
                    Func<Id<ICoreChannelConfigModel>, T> requestTrackMap,
                    Func<Id<ICoreChannelConfigModel>, T> resetTrackMap,
                    Func<Id<ICoreChannelConfigModel>, T> requestSnapshot,
                    Func<ChanIdValueRecord<StatisticsFiltersModel>, T> applyFilter,
                    Func<ExportEventsModel, T> exportEventsToCsv,
                    Func<ExportHistogramsModel, T> exportHistogramsToCsv,
                    Func<StatisticsChartLegendModel, T> setChart,
                    Func<StatisticsChartLegendModel, T> changeChart,
                    Func<StatisticsChartLegendModel, T> remChart)
                    => default;
            }

            public class CloseResult : Result
            {
                /// <summary>
                /// Unit has a single value, so this field exists only to fit the same shape as the
                /// other cases.
                /// </summary>
                readonly Unit _close;

                public CloseResult(Unit close)
                {
                    _close = close;
                }

                /// <summary>
                /// Invokes only close, the first handler. A null close delegate throws
                /// NullReferenceException here, while null delegates for the other nine cases are
                /// never touched.
                /// </summary>
                public override T Match<T>(
                    Func<Unit, T> close,
                    Func<Id<ICoreChannelConfigModel>, T> requestTrackMap,
                    Func<Id<ICoreChannelConfigModel>, T> resetTrackMap,
                    Func<Id<ICoreChannelConfigModel>, T> requestSnapshot,
                    Func<ChanIdValueRecord<StatisticsFiltersModel>, T> applyFilter,
                    Func<ExportEventsModel, T> exportEventsToCsv,
                    Func<ExportHistogramsModel, T> exportHistogramsToCsv,
                    Func<StatisticsChartLegendModel, T> setChart,
                    Func<StatisticsChartLegendModel, T> changeChart,
                    Func<StatisticsChartLegendModel, T> remChart)
                    => close(_close);
            }

            public class RequestTrackMapResult : Result
            {
                /// <summary>
                /// Stored without checks and passed on unchanged, whatever id value was supplied.
                /// </summary>
                readonly Id<ICoreChannelConfigModel> _requestTrackMap;

                public RequestTrackMapResult(Id<ICoreChannelConfigModel> requestTrackMap)
                {
                    _requestTrackMap = requestTrackMap;
                }

                /// <summary>
                /// Dispatches to the second handler, requestTrackMap, with the stored id.
                /// </summary>
                public override T Match<T>(
                    Func<Unit, T> close,
                    Func<Id<ICoreChannelConfigModel>, T> requestTrackMap,
                    Func<Id<ICoreChannelConfigModel>, T> resetTrackMap,
                    Func<Id<ICoreChannelConfigModel>, T> requestSnapshot,
                    Func<ChanIdValueRecord<StatisticsFiltersModel>, T> applyFilter,
                    Func<ExportEventsModel, T> exportEventsToCsv,
                    Func<ExportHistogramsModel, T> exportHistogramsToCsv,
                    Func<StatisticsChartLegendModel, T> setChart,
                    Func<StatisticsChartLegendModel, T> changeChart,
                    Func<StatisticsChartLegendModel, T> remChart)
                    => requestTrackMap(_requestTrackMap);
            }

            public class ResetTrackMapResult : Result
            {
                /// <summary>
                /// Same payload type as RequestTrackMapResult; only the class decides which handler
                /// receives it.
                /// </summary>
                readonly Id<ICoreChannelConfigModel> _resetTrackMap;

                public ResetTrackMapResult(Id<ICoreChannelConfigModel> resetTrackMap)
                {
                    _resetTrackMap = resetTrackMap;
                }

                /// <summary>
                /// Calls the third handler, resetTrackMap. If a caller swapped the second and third
                /// delegates, reset results would reach the request handler.
                /// </summary>
                public override T Match<T>(
                    Func<Unit, T> close,
                    Func<Id<ICoreChannelConfigModel>, T> requestTrackMap,
                    Func<Id<ICoreChannelConfigModel>, T> resetTrackMap,
                    Func<Id<ICoreChannelConfigModel>, T> requestSnapshot,
                    Func<ChanIdValueRecord<StatisticsFiltersModel>, T> applyFilter,
                    Func<ExportEventsModel, T> exportEventsToCsv,
                    Func<ExportHistogramsModel, T> exportHistogramsToCsv,
                    Func<StatisticsChartLegendModel, T> setChart,
                    Func<StatisticsChartLegendModel, T> changeChart,
                    Func<StatisticsChartLegendModel, T> remChart)
                    => resetTrackMap(_resetTrackMap);
            }

            public class RequestSnapshotResult : Result
            {
                /// <summary>
                /// Same Id type again, matched to the fourth position rather than the second or
                /// third.
                /// </summary>
                readonly Id<ICoreChannelConfigModel> _requestSnapshot;

                public RequestSnapshotResult(Id<ICoreChannelConfigModel> requestSnapshot)
                {
                    _requestSnapshot = requestSnapshot;
                }

                /// <summary>
                /// Calls the fourth handler, requestSnapshot, with the stored id.
                /// </summary>
                public override T Match<T>(
                    Func<Unit, T> close,
                    Func<Id<ICoreChannelConfigModel>, T> requestTrackMap,
                    Func<Id<ICoreChannelConfigModel>, T> resetTrackMap,
                    Func<Id<ICoreChannelConfigModel>, T> requestSnapshot,
                    Func<ChanIdValueRecord<StatisticsFiltersModel>, T> applyFilter,
                    Func<ExportEventsModel, T> exportEventsToCsv,
                    Func<ExportHistogramsModel, T> exportHistogramsToCsv,
                    Func<StatisticsChartLegendModel, T> setChart,
                    Func<StatisticsChartLegendModel, T> changeChart,
                    Func<StatisticsChartLegendModel, T> remChart)
                    => requestSnapshot(_requestSnapshot);
            }

            public class ApplyFilterResult : Result
            {
                /// <summary>
                /// Kept as the exact record instance given to the factory, with no validation of
                /// its contents.
                /// </summary>
                readonly ChanIdValueRecord<StatisticsFiltersModel> _applyFilter;

                public ApplyFilterResult(ChanIdValueRecord<StatisticsFiltersModel> applyFilter)
                {
                    _applyFilter = applyFilter;
                }

                /// <summary>
                /// Calls the fifth handler, applyFilter, the only one typed for
                /// ChanIdValueRecord&lt;StatisticsFiltersModel&gt;.
                /// </summary>
                public override T Match<T>(
                    Func<Unit, T> close,
                    Func<Id<ICoreChannelConfigModel>, T> requestTrackMap,
                    Func<Id<ICoreChannelConfigModel>, T> resetTrackMap,
                    Func<Id<ICoreChannelConfigModel>, T> requestSnapshot,
                    Func<ChanIdValueRecord<StatisticsFiltersModel>, T> applyFilter,
                    Func<ExportEventsModel, T> exportEventsToCsv,
                    Func<ExportHistogramsModel, T> exportHistogramsToCsv,
                    Func<StatisticsChartLegendModel, T> setChart,
                    Func<StatisticsChartLegendModel, T> changeChart,
                    Func<StatisticsChartLegendModel, T> remChart)
                    => applyFilter(_applyFilter);
            }

            public class ExportEventsToCsvResult : Result
            {
                /// <summary>
                /// Holds the events export request exactly as created; a null model is passed on as
                /// null.
                /// </summary>
                readonly ExportEventsModel _exportEventsToCsv;

                public ExportEventsToCsvResult(ExportEventsModel exportEventsToCsv)
                {
                    _exportEventsToCsv = exportEventsToCsv;
                }

                /// <summary>
                /// Calls the sixth handler, exportEventsToCsv.
                /// </summary>
                public override T Match<T>(
                    Func<Unit, T> close,
                    Func<Id<ICoreChannelConfigModel>, T> requestTrackMap,
                    Func<Id<ICoreChannelConfigModel>, T> resetTrackMap,
                    Func<Id<ICoreChannelConfigModel>, T> requestSnapshot,
                    Func<ChanIdValueRecord<StatisticsFiltersModel>, T> applyFilter,
                    Func<ExportEventsModel, T> exportEventsToCsv,
                    Func<ExportHistogramsModel, T> exportHistogramsToCsv,
                    Func<StatisticsChartLegendModel, T> setChart,
                    Func<StatisticsChartLegendModel, T> changeChart,
                    Func<StatisticsChartLegendModel, T> remChart)
                    => exportEventsToCsv(_exportEventsToCsv);
            }

            public class ExportHistogramsToCsvResult : Result
            {
                /// <summary>
                /// Holds the histogram export request exactly as created; no check is made for
                /// null.
                /// </summary>
                readonly ExportHistogramsModel _exportHistogramsToCsv;

                public ExportHistogramsToCsvResult(ExportHistogramsModel exportHistogramsToCsv)
                {
                    _exportHistogramsToCsv = exportHistogramsToCsv;
                }

                /// <summary>
                /// Calls the seventh handler, exportHistogramsToCsv. Its distinct parameter type
                /// keeps it from being confused with the events export at compile time.
                /// </summary>
                public override T Match<T>(
                    Func<Unit, T> close,
                    Func<Id<ICoreChannelConfigModel>, T> requestTrackMap,
                    Func<Id<ICoreChannelConfigModel>, T> resetTrackMap,
                    Func<Id<ICoreChannelConfigModel>, T> requestSnapshot,
                    Func<ChanIdValueRecord<StatisticsFiltersModel>, T> applyFilter,
                    Func<ExportEventsModel, T> exportEventsToCsv,
                    Func<ExportHistogramsModel, T> exportHistogramsToCsv,
                    Func<StatisticsChartLegendModel, T> setChart,
                    Func<StatisticsChartLegendModel, T> changeChart,
                    Func<StatisticsChartLegendModel, T> remChart)
                    => exportHistogramsToCsv(_exportHistogramsToCsv);
            }

            public class SetChartResult : Result
            {
                /// <summary>
                /// Legend model to set; it shares its type with the change and remove cases.
                /// </summary>
                readonly StatisticsChartLegendModel _setChart;

                public SetChartResult(StatisticsChartLegendModel setChart)
                {
                    _setChart = setChart;
                }

                /// <summary>
                /// Calls the eighth handler, setChart, the first of the three same-typed chart
                /// handlers.
                /// </summary>
                public override T Match<T>(
                    Func<Unit, T> close,
                    Func<Id<ICoreChannelConfigModel>, T> requestTrackMap,
                    Func<Id<ICoreChannelConfigModel>, T> resetTrackMap,
                    Func<Id<ICoreChannelConfigModel>, T> requestSnapshot,
                    Func<ChanIdValueRecord<StatisticsFiltersModel>, T> applyFilter,
                    Func<ExportEventsModel, T> exportEventsToCsv,
                    Func<ExportHistogramsModel, T> exportHistogramsToCsv,
                    Func<StatisticsChartLegendModel, T> setChart,
                    Func<StatisticsChartLegendModel, T> changeChart,
                    Func<StatisticsChartLegendModel, T> remChart)
                    => setChart(_setChart);
            }

            public class ChangeChartResult : Result
            {
                /// <summary>
                /// Legend model to change, stored by reference, so later edits to that object are
                /// visible at Match time.
                /// </summary>
                readonly StatisticsChartLegendModel _changeChart;

                public ChangeChartResult(StatisticsChartLegendModel changeChart)
                {
                    _changeChart = changeChart;
                }

                /// <summary>
                /// Calls the ninth handler. For example, with the last three handlers returning
                /// "set", "change" and "rem", a ChangeChartResult's Match returns "change".
                /// </summary>
                public override T Match<T>(
                    Func<Unit, T> close,
                    Func<Id<ICoreChannelConfigModel>, T> requestTrackMap,
                    Func<Id<ICoreChannelConfigModel>, T> resetTrackMap,
                    Func<Id<ICoreChannelConfigModel>, T> requestSnapshot,
                    Func<ChanIdValueRecord<StatisticsFiltersModel>, T> applyFilter,
                    Func<ExportEventsModel, T> exportEventsToCsv,
                    Func<ExportHistogramsModel, T> exportHistogramsToCsv,
                    Func<StatisticsChartLegendModel, T> setChart,
                    Func<StatisticsChartLegendModel, T> changeChart,
                    Func<StatisticsChartLegendModel, T> remChart)
                    => changeChart(_changeChart);
            }

            public class RemChartResult : Result
            {
                /// <summary>
                /// Legend model to remove, stored without copying or checks.
                /// </summary>
                readonly StatisticsChartLegendModel _remChart;

                public RemChartResult(StatisticsChartLegendModel remChart)
                {
                    _remChart = remChart;
                }

                /// <summary>
                /// Calls the tenth and last handler, remChart. The other nine delegates are ignored
                /// and may even be null.
                /// </summary>
                public override T Match<T>(
                    Func<Unit, T> close,
                    Func<Id<ICoreChannelConfigModel>, T> requestTrackMap,
                    Func<Id<ICoreChannelConfigModel>, T> resetTrackMap,
                    Func<Id<ICoreChannelConfigModel>, T> requestSnapshot,
                    Func<ChanIdValueRecord<StatisticsFiltersModel>, T> applyFilter,
                    Func<ExportEventsModel, T> exportEventsToCsv,
                    Func<ExportHistogramsModel, T> exportHistogramsToCsv,
                    Func<StatisticsChartLegendModel, T> setChart,
                    Func<StatisticsChartLegendModel, T> changeChart,
                    Func<StatisticsChartLegendModel, T> remChart)
                    => remChart(_remChart);
            }

            #endregion
        }
    }
}
