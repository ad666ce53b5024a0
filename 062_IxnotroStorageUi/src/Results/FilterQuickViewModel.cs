/*
 * Carries the single outcome of a quick filter view, a date-time filter to apply, or a skip. It
 * has the same shape as the custom filter's result but is a separate type. A stream of one cannot
 * be merged with a stream of the other through either Merge. Match forwards stored filter data to
 * its one handler, and Merge drops skip values.
 */
using System;
using System.Reactive.Linq;
using Ixnotro.Storage.Ui.Statistics.ViewModels.FilterViewModels.FilterTypesVieModels;

namespace Ixnotro.Storage.Ui.Results
{
    internal class FilterQuickViewModel
    {
        public abstract class Result
        {
            public abstract T Match<T>(
                Func<DateTimeFilterData, T> applyDateTimeFilter);

            public static IObservable<FilterQuickViewModel.Result> Merge(
                params IObservable<FilterQuickViewModel.Result>[] param)
            {
                // Only SkipResult instances are removed. Every other value, including one holding
                // null filter data, reaches subscribers.
                return Observable.Merge(param).Where(it => !(it is SkipResult));
            }

            public static FilterQuickViewModel.Result SkipReturn()
            {
                return new SkipResult();
            }

            public static FilterQuickViewModel.Result ReturnWithApplyDateTimeFilter(
                DateTimeFilterData applyDateTimeFilter)
            {
                return new ApplyDateTimeFilterResult(applyDateTimeFilter);
            }

            public class SkipResult : FilterQuickViewModel.Result
            {
                public override T Match<T>(Func<DateTimeFilterData, T> applyDateTimeFilter)
                {
                    // Returns default(T) without calling the handler, e.g. null for a reference
                    // type.
                    return default(T);
                }
            }

            public class ApplyDateTimeFilterResult : FilterQuickViewModel.Result
            {
                private readonly DateTimeFilterData _applyDateTimeFilter;

                public ApplyDateTimeFilterResult(DateTimeFilterData applyDateTimeFilter)
                {
                    // The filter data reference is stored unchanged and handed to the handler by
                    // Match.
                    _applyDateTimeFilter = applyDateTimeFilter;
                }

                public override T Match<T>(Func<DateTimeFilterData, T> applyDateTimeFilter)
                {
                    return applyDateTimeFilter(_applyDateTimeFilter);
                }
            }
        }
    }
}
