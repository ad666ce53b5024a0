/*
 * Represents a binary apply-or-cancel outcome as result variants that callers branch on through
 * Match, supplying one handler per case. Static factories create the results. Merge combines
 * result streams and removes SkipResult, which stands for no outcome and yields default(T) if it
 * is matched directly.
 */
using System;
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Windows.Controls;

namespace Ixnotro.Common.Ui.Results
{
    public class YesNoResult
    {
        public abstract class Result
        {
            public abstract T Match<T>(
                Func<Unit, T> apply,
                Func<Unit, T> cancel);

            /// <summary>
            /// Uses the same filtering as the settings results: sources are merged concurrently and
            /// skips are removed, so subscribers receive only apply or cancel.
            /// </summary>
            public static IObservable<Result> Merge(params IObservable<Result>[] param) =>
                Observable
                    .Merge(param)
                    .Where(it => it is not SkipResult);
            public static Result SkipReturn() => new SkipResult();
            public static Result ReturnWithApply(Unit apply) => new ApplyResult(apply);
            public static Result ReturnWithCancel(Unit cancel) => new CancelResult(cancel);


            public class SkipResult : Result {
                /// <summary>
                /// Returns default(T) without calling either handler, so a bool match on a skip
                /// yields false.
                /// </summary>
                public override T Match<T>(
                    Func<Unit, T> apply,
                    Func<Unit, T> cancel) =>
                    default!;
            }

            public class ApplyResult : Result {
                private readonly Unit _apply;

                public ApplyResult(Unit apply) {
                    _apply = apply;
                }
                
                public override T Match<T>(
                    Func<Unit, T> apply,
                    Func<Unit, T> cancel) =>
                    apply(_apply);
            }
            public class CancelResult : Result {
                private readonly Unit _cancel;

                public CancelResult(Unit cancel) {
                    _cancel = cancel;
                }
                
                public override T Match<T>(
                    Func<Unit, T> apply,
                    Func<Unit, T> cancel) =>
                    cancel(_cancel);
            }
        }
        
        private void Match(
            Unit apply,
            Unit cancel) { }
    }    
}
