/*
 * Defines a closed result type for an updater presenter, where each result is a skip, a cancel
 * carrying a Unit, or a done carrying a string, and callers read it through Match by passing one
 * handler per case. Merge combines several result streams and drops every skip, so subscribers
 * only see cancel and done results.
 */
using System;
using System.Reactive;
using System.Reactive.Linq;
// ReSharper disable ClassNeverInstantiated.Global
// ReSharper disable UnusedType.Global

namespace Updater.Results
{
    class UpdaterPresenter
    {
        public UpdaterPresenter() { }
        public abstract class Result
        {
            protected Result() { }

            public class SkipResult : Result
            {
                /// <summary>
                /// Neither handler is called; the result is default(T), for example null for a
                /// string or 0 for an int.
                /// </summary>
                public override T Match<T>(Func<Unit, T> cancel, Func<string, T> done)
                {
                    return default(T);
                }
            }

            public class CancelResult : Result
            {
                readonly Unit _cancel;

                public CancelResult(Unit cancel) { _cancel = cancel; }

                public override T Match<T>(Func<Unit, T> cancel, Func<string, T> _) => cancel(_cancel);
            }

            public class DoneResult : Result
            {
                readonly string _done;

                public DoneResult(string done) { _done = done; }

                public override T Match<T>(Func<Unit, T> _, Func<string, T> done) => done(_done);
            }

            public static IObservable<Result> Merge(params IObservable<Result>[] param) =>
                Observable.Merge(param).Where(it => !(it is SkipResult));

            public static Result SkipReturn() => new SkipResult();
            public static Result ReturnWithCancel(Unit cancel) => new CancelResult(cancel);
            public static Result ReturnWithDone(string done) => new DoneResult(done);

            /// <summary>
            /// Each case calls at most one handler with its stored value.
            /// </summary>
            public abstract T Match<T>(Func<Unit, T> cancel, Func<string, T> done);
        }
    }
}
