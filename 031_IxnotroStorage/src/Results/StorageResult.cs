/*
 * Result has two nested cases that callers inspect through Match. SkipResult yields default(T),
 * and RequestSnapshotResult passes its Guid to the callback. Merge combines several result streams
 * and drops skip results, so subscribers only receive snapshot requests.
 */
using System;
using System.Reactive;
using System.Reactive.Linq;

namespace Ixnotro.Storage.Results
{
  public class StorageResult
  {
    public abstract class Result
    {
      public abstract T Match<T>(Func<Guid, T> requestSnapshot);

      public static IObservable<Result> Merge(params IObservable<Result>[] param)
      {
        return Observable.Merge(param).Where(it => !(it is SkipResult));
      }

      public static Result SkipReturn() => new SkipResult();
      public static Result ReturnWithRequestSnapshot(Guid requestSnapshot) => new RequestSnapshotResult(requestSnapshot);

      /// <summary>
      /// A protected constructor limits creation to Result's subclasses, such as the two nested
      /// cases.
      /// </summary>
      protected Result()
      {
      }

      public class SkipResult : Result
      {
        /// <summary>
        /// The callback is never called here; for example, Match&lt;int&gt; gives 0 and
        /// Match&lt;string&gt; gives null.
        /// </summary>
        public override T Match<T>(Func<Guid, T> requestSnapshot) => default(T);
      }

      public class RequestSnapshotResult : Result
      {
        private readonly Guid _requestSnapshot;
        public RequestSnapshotResult(Guid requestSnapshot)
        {
          _requestSnapshot = requestSnapshot;
        }

        public override T Match<T>(Func<Guid, T> requestSnapshot) => requestSnapshot.Invoke(_requestSnapshot);
      }
    }
  }
}
