/*
 * Result type for a presenter stream with one meaningful case and a skip marker. Merge combines
 * several result streams and filters out SkipResult values, so subscribers see only DummyResult.
 * Match dispatches to its single callback.
 */
using System;
using System.Reactive;
using System.Reactive.Linq;

namespace PanelRecentEvents.Results
{
    public class RecentEventsPresenter
    {
        public abstract class Result
        {
            public abstract T Match<T>(Func<Unit, T> dummy);

            /// <summary>
            /// Example: merged streams emitting Skip, Dummy, Skip deliver only the Dummy to the
            /// subscriber.
            /// </summary>
            public static IObservable<Result> Merge(params IObservable<Result>[] param) =>
                Observable.Merge(param).Where(it => !(it is SkipResult));

            public static Result SkipReturn() => new SkipResult();
            public static Result ReturnWithDummy(Unit dummy) => new DummyResult(dummy);

            public class SkipResult : Result
            {
                /// <summary>
                /// Calling Match directly on a skip returns default(T) and never invokes the
                /// callback.
                /// </summary>
                public override T Match<T>(Func<Unit, T> dummy) => default(T);
            }

            public class DummyResult : Result
            {
                private readonly Unit _dummy;
                public DummyResult(Unit dummy)
                {
                    _dummy = dummy;
                }

                public override T Match<T>(Func<Unit, T> dummy) => dummy(_dummy);
            }
        }
    }
}
