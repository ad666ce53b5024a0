/*
 * Uses the same result scheme as the presenter's, with a third case: a result is a skip, a done or
 * an execute, each carrying a Unit. Match takes one handler per case and calls the handler for the
 * result's own kind. A skip calls neither handler and returns default(T). Merge joins result
 * streams and removes skips.
 */
using System;
using System.Reactive;
using System.Reactive.Linq;

namespace PanelNotify.Results
{
  internal class PanelNotifyViewModel
  {
    #region Inner

    public abstract class Result
    {
      /// <summary>
      /// Handlers are positional, done first and then execute, so swapping the arguments at a call
      /// site swaps which one runs.
      /// </summary>
      public abstract T Match<T>(Func<Unit, T> done, Func<Unit, T> execute);

      public static IObservable<Result> Merge(params IObservable<Result>[] param)
      {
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

      public static Result ReturnWithExecute(Unit execute)
      {
        return new ExecuteResult(execute);
      }

      protected Result() { }

      #region inner

      public class SkipResult : Result
      {
        public override T Match<T>(Func<Unit, T> done, Func<Unit, T> execute) { return default(T); }
      }

      public class DoneResult : Result
      {
        private readonly Unit _done;

        public DoneResult(Unit done)
        {
          _done = done;
        }

        public override T Match<T>(Func<Unit, T> done, Func<Unit, T> execute) { return done.Invoke(_done); }
      }

      public class ExecuteResult : Result
      {
        private readonly Unit _execute;

        public ExecuteResult(Unit execute)
        {
          _execute = execute;
        }

        public override T Match<T>(Func<Unit, T> done, Func<Unit, T> execute) { return execute.Invoke(_execute); }
      }

      #endregion
    }

    #endregion
  }
}
