/*
 * Models the outcome of a license dialog as three result cases: done with a status code, cancel,
 * or skip. Callers build results through the static factories and read them with Match, which
 * calls the done or cancel function depending on the case. Merge combines several result streams
 * and drops skip results, so a skip works as a placeholder that never reaches subscribers of the
 * merged stream.
 */
using System;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using ValvoNia.Interfaces.Types;

namespace ValvoNia.Interfaces.Results
{
    public class LicenseDialogResult
    {
        public abstract class Result
        {
            // Match methods
            public abstract T Match<T>(Func<StatusCodes, T> done, Func<Unit, T> cancel);

            public static IObservable<Result> Merge(params IObservable<Result>[] param)
            {
                return Observable.Merge(param).Where(it => ! (it is SkipResult));
            }

            public static Result SkipReturn()
            {
                return new SkipResult();
            }

            public static Result ReturnWithDone(StatusCodes done)
            {
                return new DoneResult(done);
            }

            public static Result ReturnWithCancel(Unit cancel)
            {
                return new CancelResult(cancel);
            }

            public class SkipResult : Result
            {
                public override T Match<T>(Func<StatusCodes, T> done, Func<Unit, T> cancel)
                {
                    // A skip has neither a done nor a cancel branch, so it returns the default of
                    // T, for example null for a reference type or 0 for an int.
                    return default(T);
                }
            }

            public class DoneResult : Result
            {
                private readonly StatusCodes _done;

                public DoneResult(StatusCodes done)
                {
                    _done = done;
                }

                public override T Match<T>(Func<StatusCodes, T> done, Func<Unit, T> cancel)
                {
                    return done(_done);
                }
            }

            public class CancelResult : Result
            {
                private readonly Unit _cancel;

                public CancelResult(Unit cancel)
                {
                    _cancel = cancel;
                }

                public override T Match<T>(Func<StatusCodes, T> done, Func<Unit, T> cancel)
                {
                    return cancel(_cancel);
                }
            }
        }
    }
}
