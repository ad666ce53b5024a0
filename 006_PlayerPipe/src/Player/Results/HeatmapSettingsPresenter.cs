/*
 * Result type for the heatmap settings presenter with skip, done and cancel cases, the last two
 * carrying a Unit. Match routes done and cancel to their handlers. Merge combines several result
 * streams and drops every skip before subscribers see it.
 */
using System;
using System.Reactive;
using System.Reactive.Linq;

namespace Player.Results
{
  class HeatmapSettingsPresenter
  {
    public abstract class Result
    {
      public static IObservable<Result> Merge(params IObservable<Result>[] param)
      {
        // Observable.Merge interleaves the sources, and the type test then discards SkipResult
        // items.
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

      protected Result(){}

      public abstract T Match<T>(Func<Unit, T> done, Func<Unit, T> cancel);

      public class SkipResult : Result
      {
        public override T Match<T>(Func<Unit, T> done, Func<Unit, T> cancel)
        {
          // No handler runs; the result is default(T).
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

        public override T Match<T>(Func<Unit, T> done, Func<Unit, T> cancel)
        {
          return cancel(_cancel);
        }
      }
    }
  }
}
