/*
 * Models what the filter-source view model can produce as a small result union: a skip case with
 * no payload, and two cases that each carry a FilterSourceResultData, one for defaults and one for
 * an applied source. Producers create results through the static factory methods. Merge joins
 * several result streams and removes skips. Consumers branch with Match, passing one handler per
 * case. Each case keeps its payload in a readonly field that is set once in its constructor and
 * never reassigned.
 */
using System;
using System.Reactive.Linq;
using System.Windows;
using Ixnotro.Storage.Ui.Statistics.ViewModels.Models;

namespace Ixnotro.Storage.Ui.Results
{
    class FilterSourceViewModel : DependencyObject
    {
        public FilterSourceViewModel()
        {
        }

        public abstract class Result
        {
            #region Helper Functions

            /// <summary>
            /// Interleaves the items of all given streams as they arrive and drops SkipResult
            /// instances, including any subclass of it. A null item passes the filter, because null
            /// is not SkipResult.
            /// </summary>
            public static IObservable<Result> Merge(params IObservable<Result>[] param)
                => Observable.Merge(param)
                    .Where(it => it is not SkipResult);

            #endregion

            #region Constructors

            public static Result SkipReturn()
                => new Result.SkipResult();

            public static Result ReturnWithDefaults(FilterSourceResultData defaults)
                => new Result.DefaultsResult(defaults);

            public static Result ReturnWithApplySource(FilterSourceResultData applySource)
                => new Result.ApplySourceResult(applySource);

            #endregion

            #region Routes

            /// <summary>
            /// The handlers are bound by position. DefaultsResult calls only the first,
            /// ApplySourceResult calls only the second, and SkipResult calls neither.
            /// </summary>
            public abstract T Match<T>(Func<FilterSourceResultData, T> defaults,
                Func<FilterSourceResultData, T> applySource);

            protected Result()
            {
            }

            #endregion

            #region Sub-Classes

            public class SkipResult : Result
            {
                /// <summary>
                /// Returns default(T) without calling either handler, for example null for a
                /// reference T or 0 for int. A caller that matches an unfiltered stream must
                /// tolerate that value.
                /// </summary>
                public override T Match<T>(Func<FilterSourceResultData, T> defaults,
                    Func<FilterSourceResultData, T> applySource)
                    => default;
            }

            public class DefaultsResult : Result
            {
                /// <summary>
                /// Stored as given with no null check, so a null payload reaches the defaults
                /// handler as null.
                /// </summary>
                readonly FilterSourceResultData _defaults;

                public DefaultsResult(FilterSourceResultData defaults)
                {
                    _defaults = defaults;
                }

                public override T Match<T>(Func<FilterSourceResultData, T> defaults,
                    Func<FilterSourceResultData, T> applySource)
                    => defaults(_defaults);
            }

            public class ApplySourceResult : Result
            {
                readonly FilterSourceResultData _applySource;

                public ApplySourceResult(FilterSourceResultData applySource)
                {
                    _applySource = applySource;
                }

                /// <summary>
                /// A null applySource delegate throws NullReferenceException here; the unused
                /// defaults delegate is never touched.
                /// </summary>
                public override T Match<T>(Func<FilterSourceResultData, T> defaults,
                    Func<FilterSourceResultData, T> applySource)
                    => applySource(_applySource);
            }

            #endregion
        }
    }
}
