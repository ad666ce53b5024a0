/*
 * Combines four filter panels (source, origin, quick range and custom range) into one filter model
 * and emits it whenever a panel produces a result. A single model instance is created up front,
 * and each panel's stream overwrites only its own fields, so every emitted model carries the
 * latest values from all panels. Start starts each panel, maps its results to an apply-filter
 * result and merges them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Windows;
using Ixnotro.Common.Models;
using Ixnotro.Storage.Interfaces.Types;
using Ixnotro.Storage.Ui.Results;
using Ixnotro.Storage.Ui.Statistics.ViewModels.FilterViewModels.FilterTypesVieModels;
using UtilsDisposables;
using UtilsWpf;
using Result = Ixnotro.Storage.Ui.Results.StatisticsFilterViewModel.Result;

namespace Ixnotro.Storage.Ui.Statistics.ViewModels.FilterViewModels
{
    internal class StatisticsFilterViewModel :
        DependencyObject
    {
        public static readonly DependencyProperty FilterModelProperty = PropDpEx.Register<StatisticsFiltersModel>(nameof(FilterModel));

        #region helper

        private void Match(StatisticsFiltersModel applyFilter)
        {
        }

        #endregion helper

        #region public

        public StatisticsFiltersModel FilterModel
        {
            get => (StatisticsFiltersModel)GetValue(FilterModelProperty);
            set => SetValue(FilterModelProperty, value);
        }

        public FilterSourceViewModel FilterSourceViewModel { get; }

        public FilterOriginViewModel FilterOriginViewModel { get; }
        public FilterQuickViewModel FilterQuickViewModel { get; }
        public FilterCustomViewModel FilterCustomViewModel { get; }

        public StatisticsFilterViewModel(IObservable<RuleModel[]> observeRules)
        {
            // Only the source panel depends on the rule feed; the other panels take no input.
            FilterSourceViewModel = new FilterSourceViewModel(observeRules);
            FilterOriginViewModel = new FilterOriginViewModel();
            FilterQuickViewModel = new FilterQuickViewModel();
            // The custom panel is created before the model below, because the model's initial time
            // range is read from it.
            FilterCustomViewModel = new FilterCustomViewModel();

            // The first query, sent with the source defaults, covers the range the custom panel
            // shows, for every origin (an empty origin list filters nothing out).
            FilterModel = new StatisticsFiltersModel
            {
                SourceData = new Dictionary<Guid, int[]>(),
                Origins = new OriginsModels[0],
                From = FilterCustomViewModel.From.ToUniversalTime(),
                To = FilterCustomViewModel.To.ToUniversalTime()
            };
        }

        public IObservable<Result> Start()
        {
            var observeBySource = FilterSourceViewModel
                .Start()
                .Select(it =>
                    it.Match(
                        source =>
                        {
                            // Both result cases from the source panel replace the source data in
                            // the same way, so the defaults result also triggers a query.
                            FilterModel.SourceData = source.Data;
                            // The same model object is emitted every time, so a consumer that
                            // keeps it will see later changes made here.
                            return Result.ReturnWithApplyFilter(FilterModel);
                        },
                        source =>
                        {
                            FilterModel.SourceData = source.Data;
                            return Result.ReturnWithApplyFilter(FilterModel);
                        }));

            var observeByOrigin = FilterOriginViewModel
                .Start()
                .Select(it =>
                    it.Match(
                        origin =>
                        {
                            // Replaces the whole origin selection with an array copy of what the
                            // panel sent.
                            FilterModel.Origins = origin.ToArray();

                            return Result.ReturnWithApplyFilter(FilterModel);
                        }));

            var observeByQuick = FilterQuickViewModel
                .Start()
                .Select(it =>
                    it.Match(
                        quick =>
                        {
                            // The quick range is pushed into the custom panel in local time so
                            // both panels show the same range, while the model keeps UTC.
                            FilterCustomViewModel.From = quick.From.ToLocalTime();
                            FilterCustomViewModel.To = quick.To.ToLocalTime();

                            FilterModel.From = quick.From.ToUniversalTime();
                            FilterModel.To = quick.To.ToUniversalTime();

                            return Result.ReturnWithApplyFilter(FilterModel);
                        })
                    );

            var observeByCustom = FilterCustomViewModel
                .Start()
                .Select(it =>
                    it.Match(
                        custom =>
                        {
                            // A custom range changes only the time fields; source and origin stay
                            // as they were last set.
                            FilterModel.From = custom.From.ToUniversalTime();
                            FilterModel.To = custom.To.ToUniversalTime();

                            return Result.ReturnWithApplyFilter(FilterModel);
                        })
                    );

            return Result.Merge(
                observeByCustom,
                observeBySource,
                observeByOrigin,
                observeByQuick
            );
        }

        #endregion public
    }
}
