/*
 * Result type for the events settings view model. Done carries a ChannelStorageConfigModel and
 * cancel carries a Unit; there is also a skip case. Factory methods build the cases, and Match
 * passes a case's payload to its handler. Merge joins result streams and removes skipped results.
 */
using System;
using System.Reactive;
using System.Reactive.Linq;
using System.Windows;
using Ixnotro.Storage.Configs;

namespace Player.Results
{
  /// <summary>
  /// The outer class derives from DependencyObject, but the nested Result does not inherit from it;
  /// it only uses the outer class as a namespace.
  /// </summary>
  class EventsSettingsViewModel : DependencyObject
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

      public static Result ReturnWithDone(ChannelStorageConfigModel done)
      {
        return new DoneResult(done);
      }

      public static Result ReturnWithCancel(Unit cancel)
      {
        return new CancelResult(cancel);
      }

      protected Result()
      {
      }

      public abstract T Match<T>(Func<ChannelStorageConfigModel, T> done, Func<Unit, T> cancel);

      public class SkipResult : Result
      {
        public override T Match<T>(Func<ChannelStorageConfigModel, T> done, Func<Unit, T> cancel)
        {
          // Calls neither handler; for a reference T such as a model type this yields null.
          return default(T);
        }
      }

      public class DoneResult : Result
      {
        private readonly ChannelStorageConfigModel _done;

        public DoneResult(ChannelStorageConfigModel done)
        {
          _done = done;
        }

        public override T Match<T>(Func<ChannelStorageConfigModel, T> done, Func<Unit, T> cancel)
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

        public override T Match<T>(Func<ChannelStorageConfigModel, T> done, Func<Unit, T> cancel)
        {
          return cancel(_cancel);
        }
      }
    }
  }
}
