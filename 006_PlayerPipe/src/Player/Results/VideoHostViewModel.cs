/*
 * Result type for the video host view model with a skip case and one case carrying a bool. Match
 * passes that bool to the showMetadata handler. Merge joins result streams and drops skips.
 */
using System;
using System.Reactive.Linq;

namespace Player.Results
{
  class VideoHostViewModel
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

      public static Result ReturnWithShowMetadata(bool showMetadata)
      {
        return new ShowMetadataResult(showMetadata);
      }

      protected Result()
      {
      }

      /// <summary>
      /// Takes a single handler, since ShowMetadataResult is the only case that carries a value.
      /// </summary>
      public abstract T Match<T>(Func<bool, T> showMetadata);

      public class SkipResult : Result
      {
        public override T Match<T>(Func<bool, T> showMetadata)
        {
          // showMetadata is not invoked; for T = bool this returns false.
          return default(T);
        }
      }

      public class ShowMetadataResult : Result
      {
        private readonly bool _showMetadata;

        public ShowMetadataResult(bool showMetadata)
        {
          _showMetadata = showMetadata;
        }

        public override T Match<T>(Func<bool, T> showMetadata)
        {
          return showMetadata(_showMetadata);
        }
      }
    }
  }
}
