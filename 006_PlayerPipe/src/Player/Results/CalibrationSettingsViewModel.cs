/*
 * Defines the results CalibrationSettingsViewModel produces: cancel, done and request snapshot,
 * each carrying Unit, plus a skip placeholder. Match dispatches each case to its own handler. The
 * handler order starts with cancel, unlike the presenter result types that start with done, so
 * callers must pass handlers in that order. Merge combines the producing observables and drops
 * skips.
 */
namespace Player.Results
{
   using System;
   using System.Reactive;
   using System.Reactive.Linq;

   internal class CalibrationSettingsViewModel
   {
      public abstract class Result
      {
         /// <summary>
         /// The positional order is Cancel, done, requestSnapshot; swapping two of them would
         /// silently route cases to the wrong handler, because all three take Unit.
         /// </summary>
         public abstract T Match<T>(Func<Unit, T> Cancel, Func<Unit, T> done, Func<Unit, T> requestSnapshot);

         public static IObservable<Result> Merge(params IObservable<Result>[] param)
         {
            // Forwards results from all sources as they arrive and removes SkipResult instances.
            return Observable.Merge(param).Where(it => !(it is SkipResult));
         }

         public static Result SkipReturn()
         {
            return new SkipResult();
         }

         public static Result ReturnWithCancel(Unit Cancel)
         {
            return new CancelResult(Cancel);
         }

         public static Result ReturnWithDone(Unit done)
         {
            return new DoneResult(done);
         }

         public static Result ReturnWithRequestSnapshot(Unit requestSnapshot)
         {
            return new RequestSnapshotResult(requestSnapshot);
         }

         public class SkipResult : Result
         {
            public override T Match<T>(Func<Unit, T> Cancel, Func<Unit, T> done, Func<Unit, T> requestSnapshot)
            {
               // Returns default(T) without invoking any handler.
               return default(T);
            }
         }

         public class CancelResult : Result
         {
            private readonly Unit _Cancel;

            public CancelResult(Unit Cancel)
            {
               _Cancel = Cancel;
            }

            public override T Match<T>(Func<Unit, T> Cancel, Func<Unit, T> done, Func<Unit, T> requestSnapshot)
            {
               return Cancel.Invoke(_Cancel);
            }
         }

         public class DoneResult : Result
         {
            private readonly Unit _done;

            public DoneResult(Unit done)
            {
               _done = done;
            }

            public override T Match<T>(Func<Unit, T> Cancel, Func<Unit, T> done, Func<Unit, T> requestSnapshot)
            {
               return done.Invoke(_done);
            }
         }

         public class RequestSnapshotResult : Result
         {
            private readonly Unit _requestSnapshot;

            public RequestSnapshotResult(Unit requestSnapshot)
            {
               _requestSnapshot = requestSnapshot;
            }

            public override T Match<T>(Func<Unit, T> Cancel, Func<Unit, T> done, Func<Unit, T> requestSnapshot)
            {
               // The request-snapshot case runs only the third handler.
               return requestSnapshot.Invoke(_requestSnapshot);
            }
         }
      }
   }
}
