using System;
using System.Reactive;
using System.Reactive.Linq;

namespace VideoArchive.Results
{
    internal class VideoArchiveViewModel
    {
        /// <summary>
        /// Outcomes of the archive view: close it, or delete the given recordings.
        /// </summary>
        public abstract class Result
        {
            public abstract T Match<T>(Func<Unit, T> close, Func<string[], T> delete);

            /// <summary>
            /// Skips are dropped here, so subscribers only see real outcomes.
            /// </summary>
            public static IObservable<Result> Merge(params IObservable<Result>[] param) =>
                Observable
                    .Merge(param)
                    .Where(it => !(it is SkipResult));

            public static Result SkipReturn() =>
                new SkipResult();

            public static Result ReturnWithClose(Unit close) =>
                new CloseResult(close);

            public static Result ReturnWithDelete(string[] delete) =>
                new DeleteResult(delete);

            public class SkipResult : Result
            {
                public override T Match<T>(Func<Unit, T> close, Func<string[], T> delete) =>
                    default;
            }

            public class CloseResult : Result
            {
                private readonly Unit _close;

                public CloseResult(Unit close) =>
                    _close = close;

                public override T Match<T>(Func<Unit, T> close, Func<string[], T> delete) =>
                    close(_close);
            }

            public class DeleteResult : Result
            {
                private readonly string[] _delete;

                public DeleteResult(string[] delete) =>
                    _delete = delete;

                public override T Match<T>(Func<Unit, T> close, Func<string[], T> delete) =>
                    delete(_delete);
            }
        }
    }
}
