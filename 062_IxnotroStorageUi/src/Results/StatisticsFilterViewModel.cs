/*
 * Models the statistics filter view model's output as a two-case result: either skip, or apply a
 * StatisticsFiltersModel. Streams of these results are joined with Merge, which removes skips, and
 * read with Match, which takes a single handler for the apply case.
 */
using System;
using System.Reactive.Linq;
using Ixnotro.Storage.Interfaces.Types;

namespace Ixnotro.Storage.Ui.Results
{
    class StatisticsFilterViewModel
    {
        public StatisticsFilterViewModel()
        {
        }

        public abstract class Result
        {
            #region Helper Functions

            /// <summary>
            /// Skips are dropped here, so a downstream Match sees only ApplyFilterResult items or a
            /// null item, which passes the type test.
            /// </summary>
            public static IObservable<Result> Merge(params IObservable<Result>[] param)
                => Observable.Merge(param)
                    .Where(it => it is not SkipResult);

            #endregion

            #region Constructors

            public static Result SkipReturn()
                => new Result.SkipResult();

            public static Result ReturnWithApplyFilter(StatisticsFiltersModel applyFilter)
                => new Result.ApplyFilterResult(applyFilter);

            #endregion

            #region Routes

            public abstract T Match<T>(Func<StatisticsFiltersModel, T> applyFilter);

            protected Result()
            {
            }

            #endregion

            #region Sub-Classes

            public class SkipResult : Result
            {
                /// <summary>
                /// Does not call applyFilter and returns default(T), for example false when T is
                /// bool or null for a reference type.
                /// </summary>
                public override T Match<T>(Func<StatisticsFiltersModel, T> applyFilter)
                    => default;
            }

            public class ApplyFilterResult : Result
            {
                readonly StatisticsFiltersModel _applyFilter;

                public ApplyFilterResult(StatisticsFiltersModel applyFilter)
                {
                    _applyFilter = applyFilter;
                }

                /// <summary>
                /// Hands the stored filter model, possibly null because the constructor does not
                /// check it, to the handler.
                /// </summary>
                public override T Match<T>(Func<StatisticsFiltersModel, T> applyFilter)
                    => applyFilter(_applyFilter);
            }

            #endregion
        }
    }
}
