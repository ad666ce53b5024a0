/*
 * The same result pattern with only skip and cancel cases, so Match takes a single cancel handler
 * and Merge joins streams while removing skips.
 */
using System;
using System.Reactive;
using System.Reactive.Linq;
// ReSharper disable ClassNeverInstantiated.Global
// ReSharper disable UnusedType.Global

namespace Updater.Results
{
    class UpdaterViewModel
    {
        public UpdaterViewModel() { }
        public abstract class Result
        {
            protected Result() { }

            public class SkipResult : Result
            {
                /// <summary>
                /// The cancel handler is not called, so callers get default(T) instead.
                /// </summary>
                public override T Match<T>(Func<Unit, T> cancel)
                {
                    return default(T);
                }
            }

            public class CancelResult : Result
            {
                readonly Unit _cancel;

                public CancelResult(Unit cancel) { _cancel = cancel; }

                public override T Match<T>(Func<Unit, T> cancel) => cancel(_cancel);
            }

            /// <summary>
            /// Skips are filtered after merging, so a stream that emits only skips adds nothing
            /// downstream.
            /// </summary>
            public static IObservable<Result> Merge(params IObservable<Result>[] param) =>
                Observable.Merge(param).Where(it => !(it is SkipResult));

            public static Result SkipReturn() => new SkipResult();
            public static Result ReturnWithCancel(Unit cancel) => new CancelResult(cancel);

            public abstract T Match<T>(Func<Unit, T> cancel);
        }
    }
}
