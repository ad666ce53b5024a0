/*
 * Carries the outcome of an origin filter view: either skip or an array of origins to apply.
 * ReturnWithApplyOrigin builds the apply case, and Match hands its stored array to the handler.
 * Merge combines result streams and drops skip values, so side-effect streams never emit
 * downstream.
 */
using System;
using System.Reactive.Linq;
using Ixnotro.Common.Models;

namespace Ixnotro.Storage.Ui.Results
{
    internal class FilterOriginViewModel
    {
        public abstract class Result
        {
            public abstract T Match<T>(
                Func<OriginsModels[], T> applyOrigin);

            public static IObservable<FilterOriginViewModel.Result> Merge(
                params IObservable<FilterOriginViewModel.Result>[] param)
            {
                // The type test drops only skip values. An apply result with an empty origins
                // array still passes through.
                return Observable.Merge(param).Where(it => !(it is SkipResult));
            }

            public static FilterOriginViewModel.Result SkipReturn()
            {
                return new SkipResult();
            }

            public static FilterOriginViewModel.Result ReturnWithApplyOrigin(OriginsModels[] applyOrigin)
            {
                return new ApplyOriginResult(applyOrigin);
            }

            public class SkipResult : FilterOriginViewModel.Result
            {
                public override T Match<T>(Func<OriginsModels[], T> applyOrigin)
                {
                    // The handler is not called. The return value is default(T).
                    return default(T);
                }
            }

            public class ApplyOriginResult : FilterOriginViewModel.Result
            {
                private readonly OriginsModels[] _applyOrigin;

                public ApplyOriginResult(OriginsModels[] applyOrigin)
                {
                    // The array is kept by reference, so later changes to it by the caller are
                    // seen by Match.
                    _applyOrigin = applyOrigin;
                }

                public override T Match<T>(Func<OriginsModels[], T> applyOrigin)
                {
                    return applyOrigin(_applyOrigin);
                }
            }
        }
    }
}
