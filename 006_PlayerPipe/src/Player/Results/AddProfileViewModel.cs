/*
 * Defines the outcomes AddProfileViewModel reports as a closed set of result cases: cancel, apply
 * carrying a PresetInfoModel, and choose file, plus a skip case. Consumers branch with Match and
 * pass one handler per case. Each concrete case invokes only its own handler, with the value it
 * was built from. Producers emit results on several observables, and Merge combines them while
 * dropping skips.
 */
using Player.Pipe.Dialogs.AnalyticsProfilesSettings.Model;
using System;
using System.Reactive;
using System.Reactive.Linq;
using UtilsDisposables;

namespace Player.Results
{
   internal class AddProfileViewModel
   {
      public abstract class Result
      {
         /// <summary>
         /// Handlers are positional (cancel, apply, chooseFile), and the result of the single
         /// handler invoked is returned.
         /// </summary>
         public abstract T Match<T>(Func<Unit, T> cancel, Func<PresetInfoModel, T> apply, Func<Unit, T> chooseFile);

         /// <summary>
         /// Forwards items from all sources as they arrive and filters out SkipResult instances, so
         /// subscribers never need a skip branch.
         /// </summary>
         public static IObservable<Result> Merge(params IObservable<Result>[] param)
         {
            return Observable.Merge(param).Where(it => !(it is SkipResult));
         }

         /// <summary>
         /// Lets a source map an event to "no outcome" while still returning a Result, which Merge
         /// then removes.
         /// </summary>
         public static Result SkipReturn()
         {
            return new SkipResult();
         }

         public static Result ReturnWithCancel(Unit cancel)
         {
            return new CancelResult(cancel);
         }

         public static Result ReturnWithApply(PresetInfoModel apply)
         {
            return new ApplyResult(apply);
         }

         public static Result ReturnWithChooseFile(Unit chooseFile)
         {
            return new ChooseFileResult(chooseFile);
         }

         public class SkipResult : Result
         {
            public override T Match<T>(Func<Unit, T> cancel, Func<PresetInfoModel, T> apply, Func<Unit, T> chooseFile)
            {
               // Calls no handler and returns default(T), such as null or 0, when a skip is
               // matched outside Merge.
               return default(T);
            }
         }

         public class CancelResult : Result
         {
            private readonly Unit _cancel;

            public CancelResult(Unit cancel)
            {
               _cancel = cancel;
            }

            public override T Match<T>(Func<Unit, T> cancel, Func<PresetInfoModel, T> apply, Func<Unit, T> chooseFile)
            {
               return cancel.Invoke(_cancel);
            }
         }

         public class ApplyResult : Result
         {
            private readonly PresetInfoModel _apply;

            public ApplyResult(PresetInfoModel apply)
            {
               _apply = apply;
            }

            public override T Match<T>(Func<Unit, T> cancel, Func<PresetInfoModel, T> apply, Func<Unit, T> chooseFile)
            {
               // Passes the stored PresetInfoModel to the apply handler; it is the only case that
               // carries data beyond Unit.
               return apply.Invoke(_apply);
            }
         }

         public class ChooseFileResult : Result
         {
            private readonly Unit _chooseFile;

            public ChooseFileResult(Unit chooseFile)
            {
               _chooseFile = chooseFile;
            }

            public override T Match<T>(Func<Unit, T> cancel, Func<PresetInfoModel, T> apply, Func<Unit, T> chooseFile)
            {
               return chooseFile.Invoke(_chooseFile);
            }
         }
      }
   }
}
