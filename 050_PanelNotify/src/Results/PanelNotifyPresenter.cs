/*
 * Wraps each outcome in a result that is either a skip or a done carrying a Unit. Match calls the
 * done handler for a done result, and for a skip returns default(T) without calling it. Merge
 * combines result streams and drops every skip.
 */
using System;
using System.Reactive;
using System.Reactive.Linq;

namespace PanelNotify.Results
{
  public class PanelNotifyPresenter
  {
    #region Inner

    public abstract class Result
    {
      public abstract T Match<T>(Func<Unit, T> done);

      public static IObservable<Result> Merge(params IObservable<Result>[] param)
      {
        // Skips are filtered after merging, so subscribers see only done results.
        return System.Reactive.Linq.Observable.Merge(param).Where(it => !(it is SkipResult));
      }
      
      public static Result SkipReturn()
      {
        return new SkipResult();
      }
      
      public static Result ReturnWithDone(Unit done)
      {
        return new DoneResult(done);
      }

      protected Result() { }

      #region inner

      public class SkipResult : Result
      {
        public override T Match<T>(Func<Unit, T> done) { return default(T); }
      }

      public class DoneResult : Result
      {
        private readonly Unit _done;

        public DoneResult(Unit done)
        {
          _done = done;
        }
        
        public override T Match<T>(Func<Unit, T> done) { return done.Invoke(_done); }
      }

      #endregion
    }

    #endregion
  }
}
