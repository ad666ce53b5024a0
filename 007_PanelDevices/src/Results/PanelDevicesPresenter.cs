/*
 * Result type for the panel devices presenter, with a single dummy case besides skip. Merge drops
 * skips, and Match on a DummyResult calls the one handler with Unit.
 */
using System;
using System.Reactive;
using System.Reactive.Linq;

namespace PanelDevices.Results
{
    public class PanelDevicesPresenter
    {

        public abstract class Result
        {
            public abstract T Match<T>(Func<Unit, T> dummy);

            /// <summary>
            /// The merged stream keeps only DummyResult values.
            /// </summary>
            public static IObservable<Result> Merge(params IObservable<Result>[] param) =>
                Observable
                    .Merge(param)
                    .Where(it => !(it is SkipResult));

            public static Result SkipReturn() =>
                new SkipResult();

            public static Result ReturnWithDummy(Unit dummy) =>
                new DummyResult(dummy);


            public class SkipResult : Result
            {
                /// <summary>
                /// Returns default(T) without calling the handler.
                /// </summary>
                public override T Match<T>(Func<Unit, T> dummy) =>
                    default;
            }

            public class DummyResult : Result
            {
                private readonly Unit _dummy;

                public DummyResult(Unit dummy) => _dummy = dummy; 

                public override T Match<T>(Func<Unit, T> dummy) => 
                    dummy(_dummy);
            }
        }
    }
}
