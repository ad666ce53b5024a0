/*
 * Defines the outcomes ChannelInfoSettingsPresenter reports, as a public type: done or cancel,
 * carrying Unit, plus a skip case. Match picks the handler for the concrete case. Merge fans
 * several observables into one stream and drops skips.
 */
using System;
using System.Reactive;
using System.Reactive.Linq;
using UtilsDisposables;

namespace Player.Results
{
   public class ChannelInfoSettingsPresenter
   {
      public abstract class Result
      {
         /// <summary>
         /// Handlers are given in the order done, then cancel, and exactly one of them is called
         /// per case.
         /// </summary>
         public abstract T Match<T>(Func<Unit, T> done, Func<Unit, T> cancel);

         public static IObservable<Result> Merge(params IObservable<Result>[] param)
         {
            // Results pass through in arrival order from any source, with SkipResult instances
            // removed.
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
               // Calls no handler and returns default(T) if a skip is matched outside Merge.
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
