/*
 * Outcomes of a panel: cancel, apply with a ManualDeviceConfigModel, or skip. The static factories
 * create them, Merge joins the streams and filters out skips, and Match sends each case to the
 * cancel or apply handler.
 */
using System;
using System.Reactive;
using System.Reactive.Linq;
using PanelDevices.Config;

namespace PanelDevices.Results
{
    internal class PanelResults
    {

        public abstract class Result
        {
            /// <summary>
            /// Only the handler for the concrete case runs, so an ApplyResult passes its
            /// ManualDeviceConfigModel to the apply handler.
            /// </summary>
            public abstract T Match<T>(Func<Unit, T> cancel, Func<ManualDeviceConfigModel, T> apply);


            /// <summary>
            /// Skips are filtered out, so subscribers receive only cancel and apply results.
            /// </summary>
            public static IObservable<Result> Merge(params IObservable<Result>[] param) =>
                Observable
                    .Merge(param)
                    .Where(it => !(it is SkipResult));
            

            public static Result SkipReturn() =>
                new SkipResult();

            public static Result ReturnWithCancel(Unit cancel) =>
                new CancelResult(cancel);

            public static Result ReturnWithApply(ManualDeviceConfigModel apply) =>
                new ApplyResult(apply);


            public class SkipResult : Result
            {
                /// <summary>
                /// Calls neither handler and returns default(T).
                /// </summary>
                public override T Match<T>(Func<Unit, T> cancel, Func<ManualDeviceConfigModel, T> apply) =>
                    default;
            }

            public class CancelResult : Result
            {
                private readonly Unit _cancel;

                public CancelResult(Unit cancel) =>
                    _cancel = cancel;

                public override T Match<T>(Func<Unit, T> cancel, Func<ManualDeviceConfigModel, T> apply) =>
                    cancel(_cancel);
            }

            public class ApplyResult : Result
            {
                /// <summary>
                /// Holds the ManualDeviceConfigModel exactly as it was passed to ReturnWithApply.
                /// </summary>
                private readonly ManualDeviceConfigModel _apply;

                public ApplyResult(ManualDeviceConfigModel apply) => 
                    _apply = apply;

                public override T Match<T>(Func<Unit, T> cancel, Func<ManualDeviceConfigModel, T> apply) =>
                    apply(_apply);
            }
        }
    }
}
