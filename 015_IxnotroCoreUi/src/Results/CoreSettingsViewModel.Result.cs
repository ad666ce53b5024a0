/*
 * A tagged result with a skip variant and a cancel variant, read through Match; Merge combines
 * several result streams and drops skips, so subscribers see only cancels.
 */
using System;
using System.Reactive;
using System.Reactive.Linq;

namespace Ixnotro.Core.Ui.Results
{
    internal class CoreSettingsViewModel
    {
        public abstract class Result
        {
            public abstract T Match<T>(Func<Unit, T> cancel);

            public static IObservable<Result> Merge(params IObservable<Result>[] param)
            {
                    // Skip results are filtered out here; with no sources the merged stream
                    // completes without values.
                    return Observable.Merge(param).Where(it => !(it is SkipResult));
            }

            public static Result SkipReturn()
            {
                return new SkipResult();
            }

            public static Result ReturnWithCancel(Unit cancel)
            {
                return new CancelResult(cancel);
            }
            
            public class SkipResult : Result
            {
                public override T Match<T>(Func<Unit, T> cancel)
                {
                    // A skip never invokes the handler and yields default(T), which is null when T
                    // is a reference type.
                    return default(T);
                }
            }

            public class CancelResult : Result
            {
                private readonly Unit _cancel;

                public CancelResult(Unit cancel)
                {
                    _cancel = cancel;
                }

                public override T Match<T>(Func<Unit, T> cancel)
                {
                    return cancel(_cancel);
                }
            }
        }
    }
}
