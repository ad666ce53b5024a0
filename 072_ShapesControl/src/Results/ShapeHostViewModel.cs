/*
 * Defines a closed set of outcomes for the shape host: skip, cancel and done, each a nested
 * subclass of Result. Callers read a result through Match, which invokes only the function for its
 * own case. Result streams are combined with Merge, which drops skip results so subscribers see
 * only cancel or done.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Ixnotro.Common.Models;
using Ixnotro.Common;
using System.Reactive;
using System.Reactive.Linq;

namespace ShapesControl.Results
{
    public class ShapeHostViewModel : DependencyObject
    {
        public abstract class Result
        {
            public abstract T Match<T>(Func<Unit, T> Cancel, Func<AnalyticsModel, T> done);
            /// <summary>
            /// Filtering by type means a SkipResult never reaches subscribers of the merged stream.
            /// </summary>
            public static IObservable<ShapeHostViewModel.Result> Merge(params IObservable<ShapeHostViewModel.Result>[] param) => Observable.Merge(param).Where(it => it is not SkipResult);

            public static ShapeHostViewModel.Result SkipReturn() => new ShapeHostViewModel.Result.SkipResult();
            public static ShapeHostViewModel.Result ReturnWithCancel(Unit Cancel) => new ShapeHostViewModel.Result.CancelResult(Cancel);
            public static ShapeHostViewModel.Result ReturnWithDone(AnalyticsModel done) => new ShapeHostViewModel.Result.DoneResult(done);

            public class SkipResult : Result
            {
                /// <summary>
                /// Neither function is called; the result is default(T), such as null for reference
                /// types or 0 for int.
                /// </summary>
                public override T Match<T>(Func<Unit, T> Cancel, Func<AnalyticsModel, T> done) => default;
            }
            public class CancelResult : Result
            {
                private readonly Unit _Cancel;
                public CancelResult(Unit Cancel) { _Cancel = Cancel; }
                public override T Match<T>(Func<Unit, T> Cancel, Func<AnalyticsModel, T> done) => Cancel(_Cancel);
            }
            public class DoneResult : Result
            {
                private readonly AnalyticsModel _done;
                public DoneResult(AnalyticsModel done) { _done = done; }
                public override T Match<T>(Func<Unit, T> Cancel, Func<AnalyticsModel, T> done) => done(_done);
            }
        }
    }
}
