/*
 * Result type for the heatmap settings view model. Done holds a HeatmapResultSettingsModel and
 * cancel holds a Unit, alongside a skip case. Factory methods create the cases, and Match calls
 * the handler for the case with its payload. Merge joins result streams and filters out skipped
 * results.
 */
using System;
using System.Reactive;
using System.Reactive.Linq;
using Player.Pipe.Dialogs.HeatmapSettings.Models;

namespace Player.Results
{
  class HeatmapSettingsViewModel
  {
    public abstract class Result
    {
      public static IObservable<Result> Merge(params IObservable<Result>[] param)
      {
        // The type check removes skips from all merged sources; done and cancel results pass
        // through in arrival order.
        return Observable.Merge(param).Where(it => !(it is SkipResult));
      }

      public static Result SkipReturn()
      {
        return new SkipResult();
      }

      public static Result ReturnWithDone(HeatmapResultSettingsModel done)
      {
        return new DoneResult(done);
      }

      public static Result ReturnWithCancel(Unit cancel)
      {
        return new CancelResult(cancel);
      }

      protected Result(){}

      public abstract T Match<T>(Func<HeatmapResultSettingsModel, T> done, Func<Unit, T> cancel);

      public class SkipResult : Result
      {
        public override T Match<T>(Func<HeatmapResultSettingsModel, T> done, Func<Unit, T> cancel)
        {
          // Neither handler is called; a reference T gives null here.
          return default(T);
        }
      }

      public class DoneResult : Result
      {
        private readonly HeatmapResultSettingsModel _done;

        public DoneResult(HeatmapResultSettingsModel done)
        {
          _done = done;
        }

        public override T Match<T>(Func<HeatmapResultSettingsModel, T> done, Func<Unit, T> cancel)
        {
          return done(_done);
        }
      }

      public class CancelResult : Result
      {
        private readonly Unit _cancel;

        public CancelResult(Unit cancel)
        {
          _cancel = cancel;
        }

        public override T Match<T>(Func<HeatmapResultSettingsModel, T> done, Func<Unit, T> cancel)
        {
          return cancel(_cancel);
        }
      }
    }
  }
}
