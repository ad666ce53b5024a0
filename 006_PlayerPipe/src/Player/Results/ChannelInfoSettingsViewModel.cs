/*
 * Defines a result type with six cases for the channel info settings flow: skipped, done with a
 * ResultModel, cancel with a Unit, a Resolutions value, a WebResolutonData value and a host Uri.
 * Factory methods build each case. Match hands a case's payload to the one handler written for it.
 * Merge joins several result streams and drops skipped results, so subscribers pass only real
 * cases to Match.
 */
using System;
using System.Reactive;
using System.Reactive.Linq;
using Ixnotro.Common.Types;
using Player.Pipe.Dialogs.ChannelInfoSettings.Models;
using Player.Pipe.Dialogs.ChannelInfoSettings.ViewModels;

namespace Player.Results
{
  class ChannelInfoSettingsViewModel
  {
    public abstract class Result
    {
      public static IObservable<Result> Merge(params IObservable<Result>[] param)
      {
        // Observable.Merge forwards items from every source as they arrive. The type test then
        // removes SkipResult, and any subclass of it, before a subscriber sees it.
        return Observable.Merge(param).Where(it => !(it is SkipResult));
      }

      /// <summary>
      /// Builds a case with no payload, so a step can emit something that Merge later discards.
      /// </summary>
      public static Result SkipReturn()
      {
        return new SkipResult();
      }

      public static Result ReturnWithDone(ResultModel done)
      {
        return new DoneResult(done);
      }

      public static Result ReturnWithCancel(Unit cancel)
      {
        return new CancelResult(cancel);
      }

      public static Result ReturnWithSetResolution(Resolutions setResolution)
      {
        return new SetResolutionResult(setResolution);
      }

      public static Result ReturnWithResolutions(WebResolutonData resolutions)
      {
        return new ResolutionsResult(resolutions);
      }

      public static Result ReturnWithChangeHost(Uri changeHost)
      {
        return new ChangeHostResult(changeHost);
      }

      /// <summary>
      /// With a protected constructor, outside code cannot create a bare Result; cases come from
      /// the factory methods or from subclasses.
      /// </summary>
      protected Result(){}

      /// <summary>
      /// Every non-skip case below calls exactly one handler with its stored payload and returns
      /// that handler's value. Handlers are not null-checked, so passing null for the handler the
      /// case needs throws when it is invoked.
      /// </summary>
      public abstract T Match<T>(Func<ResultModel, T> done, Func<Unit, T> cancel, Func<Resolutions, T> setResolution, Func<WebResolutonData, T> resolutions, Func<Uri, T> changeHost);

      public class SkipResult : Result
      {
        public override T Match<T>(Func<ResultModel, T> done, Func<Unit, T> cancel, Func<Resolutions, T> setResolution, Func<WebResolutonData, T> resolutions, Func<Uri, T> changeHost)
        {
          // No handler runs: a reference T yields null, and a value T yields its zero value, for
          // example false for bool or 0 for int.
          return default(T);
        }
      }

      public class DoneResult : Result
      {
        /// <summary>
        /// Stored once in the constructor and never reassigned, so repeated Match calls see the
        /// same payload.
        /// </summary>
        private readonly ResultModel _done;

        public DoneResult(ResultModel done)
        {
          _done = done;
        }

        public override T Match<T>(Func<ResultModel, T> done, Func<Unit, T> cancel, Func<Resolutions, T> setResolution, Func<WebResolutonData, T> resolutions, Func<Uri, T> changeHost)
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

        public override T Match<T>(Func<ResultModel, T> done, Func<Unit, T> cancel, Func<Resolutions, T> setResolution, Func<WebResolutonData, T> resolutions, Func<Uri, T> changeHost)
        {
          return cancel(_cancel);
        }
      }

      public class SetResolutionResult : Result
      {
        private readonly Resolutions _setResolution;

        public SetResolutionResult(Resolutions setResolution)
        {
          _setResolution = setResolution;
        }

        public override T Match<T>(Func<ResultModel, T> done, Func<Unit, T> cancel, Func<Resolutions, T> setResolution, Func<WebResolutonData, T> resolutions, Func<Uri, T> changeHost)
        {
          return setResolution(_setResolution);
        }
      }

      public class ResolutionsResult : Result
      {
        private readonly WebResolutonData _resolutions;

        public ResolutionsResult(WebResolutonData resolutions)
        {
          _resolutions = resolutions;
        }

        public override T Match<T>(Func<ResultModel, T> done, Func<Unit, T> cancel, Func<Resolutions, T> setResolution, Func<WebResolutonData, T> resolutions, Func<Uri, T> changeHost)
        {
          return resolutions(_resolutions);
        }
      }

      /// <summary>
      /// Carries a Uri payload and routes it only to the changeHost handler.
      /// </summary>
      public class ChangeHostResult : Result
      {
        private readonly Uri _changeHost;

        public ChangeHostResult(Uri changeHost)
        {
          _changeHost = changeHost;
        }

        public override T Match<T>(Func<ResultModel, T> done, Func<Unit, T> cancel, Func<Resolutions, T> setResolution, Func<WebResolutonData, T> resolutions, Func<Uri, T> changeHost)
        {
          return changeHost(_changeHost);
        }
      }
    }
  }
}
