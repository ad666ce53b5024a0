/*
 * Defines the results AnalyticsProfilesSettingsViewModel produces: done carrying an array of
 * VaPresetModel, cancel, and add, plus a skip placeholder. Match is the only branching point: each
 * case stores its payload and hands it to its matching handler. Merge lets several observables
 * feed one result stream without skips reaching subscribers.
 */
namespace Player.Results
{
   using System;
   using System.Reactive;
   using System.Reactive.Linq;
   using VAnalytics.CYVIVIA.VaConfig;

   internal class AnalyticsProfilesSettingsViewModel
   {

      public abstract class Result
      {
         /// <summary>
         /// The handlers come in the fixed order done, cancel, add, and only done receives data
         /// other than Unit.
         /// </summary>
         public abstract T Match<T>(Func<VaPresetModel[], T> done, Func<Unit, T> cancel, Func<Unit, T> add);

         public static IObservable<Result> Merge(params IObservable<Result>[] param)
         {
            // Items flow through as any source emits them; SkipResult items are dropped before
            // subscribers see them.
            return Observable.Merge(param).Where(it => !(it is SkipResult));
         }

         public static Result SkipReturn()
         {
            return new SkipResult();
         }

         /// <summary>
         /// Stores the array reference as given; the done handler later receives that same
         /// reference.
         /// </summary>
         public static Result ReturnWithDone(VaPresetModel[] done)
         {
            return new DoneResult(done);
         }

         public static Result ReturnWithCancel(Unit cancel)
         {
            return new CancelResult(cancel);
         }

         public static Result ReturnWithAdd(Unit add)
         {
            return new AddResult(add);
         }

         public class SkipResult : Result
         {
            public override T Match<T>(Func<VaPresetModel[], T> done, Func<Unit, T> cancel, Func<Unit, T> add)
            {
               // Returns default(T) without calling a handler, which happens only if a skip is
               // matched directly.
               return default(T);
            }
         }

         public class DoneResult : Result
         {
            private readonly VaPresetModel[] _done;

            public DoneResult(VaPresetModel[] done)
            {
               _done = done;
            }

            public override T Match<T>(Func<VaPresetModel[], T> done, Func<Unit, T> cancel, Func<Unit, T> add)
            {
               // Hands the stored preset array to the done handler.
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

            public override T Match<T>(Func<VaPresetModel[], T> done, Func<Unit, T> cancel, Func<Unit, T> add)
            {
               return cancel.Invoke(_cancel);
            }
         }

         public class AddResult : Result
         {
            private readonly Unit _add;

            public AddResult(Unit add)
            {
               _add = add;
            }

            public override T Match<T>(Func<VaPresetModel[], T> done, Func<Unit, T> cancel, Func<Unit, T> add)
            {
               return add.Invoke(_add);
            }
         }
      }
   }
}
