/*
 * Closed set of outcomes for the camera wizard: cancel, apply with a ManualDeviceConfigModel, or
 * an internal skip. Producers create values with the static factories and join their streams with
 * Merge. Consumers branch with Match, which calls only the function for the case the instance
 * holds. For example, Match(_ => 0, m => 1) on an ApplyResult returns 1.
 */
using System;
using System.Reactive;
using System.Reactive.Linq;
using PanelDevices.Config;

namespace PanelDevices.Results 
{
    internal class CameraWizardViewModel
    {
        public abstract class Result
        {
            public abstract T Match<T>(Func<Unit, T> cancel, Func<ManualDeviceConfigModel, T> apply);

            /// <summary>
            /// Skip results are filtered out here, so subscribers to the merged stream receive only
            /// cancel or apply results.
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
                /// Calls neither function and returns default(T): null for reference types, or zero
                /// or false for value types.
                /// </summary>
                public override T Match<T>(Func<Unit, T> cancel, Func<ManualDeviceConfigModel, T> apply) =>
                    default;
            }

            public class CancelResult : Result
            {
                private readonly Unit _cancel;

                public CancelResult(Unit cancel) => _cancel = cancel;

                public override T Match<T>(Func<Unit, T> cancel, Func<ManualDeviceConfigModel, T> apply) =>
                    cancel(_cancel);
            }

            public class ApplyResult : Result
            {
                private readonly ManualDeviceConfigModel _apply;

                public ApplyResult(ManualDeviceConfigModel apply) => _apply = apply;

                public override T Match<T>(Func<Unit, T> cancel, Func<ManualDeviceConfigModel, T> apply) =>
                    apply(_apply);
            }
        }
    }
}
