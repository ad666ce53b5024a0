/*
 * Result type for the config wizard presenter with three cases: skipped, done and calibrate, the
 * last two carrying only a Unit. Factory methods create the cases, and Match routes a case to the
 * done or calibrate handler. Merge joins several result streams and filters out skipped results.
 */
using System;
using System.Reactive;
using System.Reactive.Linq;

namespace Player.Results
{
  public class ConfigWizardPresenter
  {
    public abstract class Result
    {
      public static IObservable<Result> Merge(params IObservable<Result>[] param)
      {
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

      public static Result ReturnWithCalibrate(Unit calibrate)
      {
        return new CalibrateResult(calibrate);
      }

      protected Result(){}

      public abstract T Match<T>(Func<Unit, T> done, Func<Unit, T> calibrate);

      public class SkipResult : Result
      {
        public override T Match<T>(Func<Unit, T> done, Func<Unit, T> calibrate)
        {
          // No handler runs and the caller gets default(T), so consumers that need a real value
          // should read results through Merge, which strips this case.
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

        public override T Match<T>(Func<Unit, T> done, Func<Unit, T> calibrate)
        {
          return done(_done);
        }
      }

      public class CalibrateResult : Result
      {
        private readonly Unit _calibrate;

        public CalibrateResult(Unit calibrate)
        {
          _calibrate = calibrate;
        }

        public override T Match<T>(Func<Unit, T> done, Func<Unit, T> calibrate)
        {
          return calibrate(_calibrate);
        }
      }
    }
  }
}
