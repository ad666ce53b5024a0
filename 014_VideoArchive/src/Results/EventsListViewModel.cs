using System;
using System.Reactive.Linq;
using Ixnotro.Storage.Interfaces.Types;

namespace VideoArchive.Results
{
    internal class EventsListViewModel
    {
        /// <summary>
        /// The event the user picked, whose recording is to be played.
        /// </summary>
        public abstract class Result
        {
            public abstract T Match<T>(Func<StorageEventModel, T> recordPath);

            /// <summary>
            /// Skips are dropped here, so subscribers only see real outcomes.
            /// </summary>
            public static IObservable<Result> Merge(params IObservable<Result>[] param) =>
                Observable
                    .Merge(param)
                    .Where(it => !(it is SkipResult));

            public static Result SkipReturn() =>
                new SkipResult();

            public static Result ReturnWithRecordPath(StorageEventModel recordPath) =>
                new RecordPathResult(recordPath);

            public class SkipResult : Result
            {
                public override T Match<T>(Func<StorageEventModel, T> recordPath) =>
                    default;
            }

            public class RecordPathResult : Result
            {
                private readonly StorageEventModel _recordPath;

                public RecordPathResult(StorageEventModel recordPath) =>
                    _recordPath = recordPath;

                public override T Match<T>(Func<StorageEventModel, T> recordPath) =>
                    recordPath(_recordPath);
            }
        }
    }
}
