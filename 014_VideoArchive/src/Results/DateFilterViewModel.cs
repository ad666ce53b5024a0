using System;
using System.Reactive.Linq;
using Ixnotro.Common.Ui.Control.VideoFilesList.Models;

namespace VideoArchive.Results
{
    internal class DateFilterViewModel
    {
        /// <summary>
        /// The date range the user applied.
        /// </summary>
        public abstract class Result
        {
            public abstract T Match<T>(Func<DateFilterModel, T> dateFilter);

            /// <summary>
            /// Skips are dropped here, so subscribers only see real outcomes.
            /// </summary>
            public static IObservable<Result> Merge(params IObservable<Result>[] param) =>
                Observable
                    .Merge(param)
                    .Where(it => !(it is SkipResult));

            public static Result SkipReturn() =>
                new SkipResult();

            public static Result ReturnWithDateFilter(DateFilterModel dateFilter) =>
                new DateFilterResult(dateFilter);

            public class SkipResult : Result
            {
                public override T Match<T>(Func<DateFilterModel, T> dateFilter) =>
                    default;
            }

            public class DateFilterResult : Result
            {
                private readonly DateFilterModel _dateFilter;

                public DateFilterResult(DateFilterModel dateFilter) =>
                    _dateFilter = dateFilter;

                public override T Match<T>(Func<DateFilterModel, T> dateFilter) =>
                    dateFilter(_dateFilter);
            }
        }
    }
}
