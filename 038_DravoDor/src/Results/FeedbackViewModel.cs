/*
 * Holds the result type of the feedback view model: a closed set with a skip case and a close case
 * carrying Unit, consumed through Match. The factories create the cases and Merge joins result
 * streams, discarding skips.
 */
using System;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Subjects;

namespace DravoDor.Results
{
    internal class FeedbackViewModel
    {
        public abstract class Result
        {
            #region MatchMethods

            public abstract T Match<T>(Func<Unit, T> close);

            #endregion

            public static IObservable<Result> Merge(params IObservable<Result>[] param)
            {
                // Merging a stream that emits Skip then Close with an empty stream yields only
                // Close.
                return Observable.Merge(param)
                    .Where(it => it is not SkipResult);
            }

            public static Result SkipReturn()
            {
                return new SkipResult();
            }

            public static Result ReturnWithClose(Unit close)
            {
                return new CloseResult(close);
            }

            #region Result types

            public class SkipResult : Result
            {
                public override T Match<T>(Func<Unit, T> close)
                {
                    // Returns default(T) without calling close, so a skip is silently absorbed
                    // when matched directly.
                    return default;
                }
            }

            public class CloseResult : Result
            {
                private readonly Unit _close;
                public CloseResult(Unit close)
                {
                    _close = close;
                }

                public override T Match<T>(Func<Unit, T> close)
                {
                    return close.Invoke(_close);
                }
            }

            #endregion
        }
    }
}
