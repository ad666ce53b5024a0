/*
 * Result type for the config wizard view model with a skip case plus done and calibrate cases that
 * each hold a Unit. Match dispatches each non-skip case to its matching handler. Merge combines
 * result streams in arrival order while discarding skips.
 */
using System;
using System.Reactive;
using System.Reactive.Linq;

namespace Player.Results
{
  public class ConfigWizardViewModel
  {
    public abstract class Result
    {
      public static IObservable<Result> Merge(params IObservable<Result>[] param)
      {
        // The filter is a type check, so every SkipResult from any merged source is dropped and
        // all other cases pass through unchanged.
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
          // Neither done nor calibrate is called here; T's default value comes back instead.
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
