/*
 * Result for the service manager presenter, with a close case and a skip case. Migration and
 * service manager view model results are mapped to the close case through their own Match calls.
 */
using System;
using System.Reactive;
using System.Reactive.Linq;

namespace Ixnotro.Service.Manager.Results
{
    public class ServiceManagerPresenter
    {
        public abstract class Result
        {
            public abstract T Match<T>(Func<Unit, T> close);

            public static IObservable<Result> Merge(params IObservable<Result>[] param)
            {
                // Merge subscribes to every source at once and passes results on in arrival order,
                // but removes skips; merging no sources gives a stream that emits nothing.
                return Observable.Merge(param).Where(it => !(it is SkipResult)) ;
            }

            public static Result SkipReturn()
            {
                return new SkipResult ();
            }

            public static Result ReturnWithClose(Unit close)
            {
                return new CloseResult (close);
            }

            public class SkipResult : Result
            {
                public override T Match<T>(Func<Unit, T> close)
                {
                    // A skip has no handler to call, so it returns default(T).
                    return default (T);
                }
            }

            public class CloseResult : Result
            {
                readonly Unit _close;

                public CloseResult(Unit close)
                {
                    _close = close;
                }

                public override T Match<T>(Func<Unit, T> close)
                {
                    return close (_close);
                }
            }
        }
    }
}
