/*
 * Defines the outcomes CalibrationSettingsPresenter reports: done or cancel, both carrying Unit,
 * plus a skip case. Match runs the one handler belonging to the concrete case. Merge joins several
 * observables into one stream and strips skip results from it.
 */
using System;
using System.Reactive;
using System.Reactive.Linq;
using UtilsDisposables;

namespace Player.Results
{
   internal class CalibrationSettingsPresenter
   {
      public abstract class Result
      {
         /// <summary>
         /// The handler order is done, then cancel; each case calls only its own handler.
         /// </summary>
         public abstract T Match<T>(Func<Unit, T> done, Func<Unit, T> cancel);

         public static IObservable<Result> Merge(params IObservable<Result>[] param)
         {
            // Forwards results from every source in arrival order and filters out SkipResult
            // instances.
            return Observable.Merge(param).Where(it => !(it is SkipResult));
         }

         public static Result SkipReturn()
         {
            return new SkipResult();
         }

         public static Result ReturnWithDone(Unit done)
         {
            return new DoneResult(done);
         }

         public static Result ReturnWithCancel(Unit cancel)
         {
            return new CancelResult(cancel);
         }

         public class SkipResult : Result
         {
            public override T Match<T>(Func<Unit, T> done, Func<Unit, T> cancel)
            {
               // Invokes nothing and yields default(T); subscribers to a Merge stream never see
               // this case.
               return default(T);
            }
         }

         public class DoneResult : Result
         {
            private readonly Unit _done;

            public DoneResult(Unit done)
            {
               _done = done;
            }

            public override T Match<T>(Func<Unit, T> done, Func<Unit, T> cancel)
            {
               return done.Invoke(_done);
            }
         }

         public class CancelResult : Result
         {
            private readonly Unit _cancel;

            public CancelResult(Unit cancel)
            {
               _cancel = cancel;
            }

            public override T Match<T>(Func<Unit, T> done, Func<Unit, T> cancel)
            {
               return cancel.Invoke(_cancel);
            }
         }
      }
   }
}
