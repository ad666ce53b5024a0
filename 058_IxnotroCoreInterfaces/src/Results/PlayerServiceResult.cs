/*
 * Models the outcomes a player can report as a closed set of result types: a double click, a
 * remove request, a video archive request carrying a Guid, a source error carrying a message, and
 * a skip marker. Each outcome is read through Match, which calls only the handler for its own
 * case, so a caller handles the four real cases in one expression. Merge joins several result
 * streams into one and drops skip markers, so a producer can emit SkipReturn when it has nothing
 * to report.
 */
using System;
using System.Reactive;
using System.Reactive.Linq;

namespace Ixnotro.Core.Interfaces.Results
{
    public class PlayerServiceResult
    {
        #region Results

        public abstract class Result
        {
            /// <summary>
            /// Results come out in the order the merged sources produce them. Skips are removed by
            /// a type test, so any subclass of SkipResult would be dropped as well.
            /// </summary>
            public static IObservable<Result> Merge(params IObservable<Result>[] param) 
                => Observable.Merge(param).Where(it => !(it is SkipResult));

            /// <summary>
            /// Creates a marker that Merge removes; Match has no handler for it.
            /// </summary>
            public static Result SkipReturn()
                => new SkipResult();

            public static Result ReturnWithDoubleClick(Unit doubleClick)
                => new DoubleClickResult(doubleClick);

            public static Result ReturnWithRequestRemove(Unit requestRemove)
                => new RequestRemoveResult(requestRemove);

            public static Result ReturnWithRequestVideoArchive(Guid requestVideoArchive)
                => new RequestVideoArchiveResult(requestVideoArchive);

            public static Result ReturnWithSetSourceError(string setSourceError)
                => new SetSourceErrorResult(setSourceError);

            /// <summary>
            /// Each subclass calls exactly one of these handlers with the value it was built with.
            /// </summary>
            public abstract T Match<T>(
                Func<Unit, T> doubleClick,
                Func<Unit, T> requestRemove,
                Func<Guid, T> requestVideoArchive,
                Func<string, T> setSourceError);
            public class SkipResult : Result
            {
                /// <summary>
                /// Calls no handler and returns default(T), such as null for reference types or 0
                /// for int, so a skip that bypasses Merge yields that default.
                /// </summary>
                public override T Match<T>(
                    Func<Unit, T> doubleClick,
                    Func<Unit, T> requestRemove, 
                    Func<Guid, T> requestVideoArchive, 
                    Func<string, T> setSourceError)
                    => default(T);
            }

            public class DoubleClickResult : Result
            {
                private readonly Unit _doubleClick;

                public DoubleClickResult(Unit doubleClick) => _doubleClick = doubleClick;

                public override T Match<T>(
                    Func<Unit, T> doubleClick,
                    Func<Unit, T> requestRemove,
                    Func<Guid, T> requestVideoArchive,
                    Func<string, T> setSourceError)
                    => doubleClick(_doubleClick);
            }

            public class RequestRemoveResult : Result
            {
                private readonly Unit _requestRemove;

                public RequestRemoveResult(Unit requestRemove) => _requestRemove = requestRemove;

                public override T Match<T>(
                    Func<Unit, T> doubleClick,
                    Func<Unit, T> requestRemove,
                    Func<Guid, T> requestVideoArchive,
                    Func<string, T> setSourceError)
                    => requestRemove(_requestRemove);
            }

            public class RequestVideoArchiveResult : Result
            {
                /// <summary>
                /// The Guid given at construction, handed unchanged to the requestVideoArchive
                /// handler.
                /// </summary>
                private readonly Guid _requestVideoArchive;

                public RequestVideoArchiveResult(Guid requestVideoArchive) => _requestVideoArchive = requestVideoArchive;

                public override T Match<T>(
                    Func<Unit, T> doubleClick,
                    Func<Unit, T> requestRemove,
                    Func<Guid, T> requestVideoArchive,
                    Func<string, T> setSourceError)
                    => requestVideoArchive(_requestVideoArchive);
            }

            public class SetSourceErrorResult : Result
            {
                /// <summary>
                /// The error text given at construction, handed unchanged to the setSourceError
                /// handler; null is passed through as is.
                /// </summary>
                private readonly string _setSourceError;

                public SetSourceErrorResult(string setSourceError) => _setSourceError = setSourceError;

                public override T Match<T>(
                    Func<Unit, T> doubleClick,
                    Func<Unit, T> requestRemove,
                    Func<Guid, T> requestVideoArchive,
                    Func<string, T> setSourceError)
                    => setSourceError(_setSourceError);
            }
        }

        #endregion

        #region PlayerServiceResultPattern
        
        private void Match(Unit doubleClick, Unit requestRemove, Guid requestVideoArchive, string setSourceError)
        { }
        
        #endregion
    }
}
