/*
 * Defines VideoChannelsPresenter.Result, a result type with a single real outcome.
 * ReturnWithShowVideoArchive wraps a ChanIdValueRecord<Guid> in ShowVideoArchiveResult, whose
 * Match hands it to the one showVideoArchive handler. SkipReturn yields a SkipResult, which Merge
 * removes from the combined stream.
 */
using System;
using System.Reactive.Linq;
using Ixnotro.Core.Interfaces.Records;

namespace DravoDor.Results
{
    public class VideoChannelsPresenter
    {
        public abstract class Result
        {
            public abstract T Match<T>(
                Func<ChanIdValueRecord<Guid>, T> showVideoArchive);

            public static IObservable<Result> Merge(params IObservable<Result>[] param)
            {
                return Observable
                    .Merge(param)
                    .Where(it => it is not SkipResult);
            }
            
            public static Result SkipReturn()
            {
                return new SkipResult();
            }

            public static Result ReturnWithShowVideoArchive(ChanIdValueRecord<Guid> showVideoArchive)
            {
                return new ShowVideoArchiveResult(showVideoArchive);
            }
            
            protected Result() { }

            public class SkipResult : Result
            {
                /// <summary>
                /// Returns default(T) without calling showVideoArchive, for example null when T is
                /// string. Merge filters these out, so subscribers only see ShowVideoArchiveResult.
                /// </summary>
                public override T Match<T>(Func<ChanIdValueRecord<Guid>, T> showVideoArchive)
                {
                    return default;
                }
            }
            
            public class ShowVideoArchiveResult : Result
            {
                private readonly ChanIdValueRecord<Guid> _showVideoArchive;

                public ShowVideoArchiveResult(ChanIdValueRecord<Guid> showVideoArchive)
                {
                    _showVideoArchive = showVideoArchive;
                }

                public override T Match<T>(Func<ChanIdValueRecord<Guid>, T> showVideoArchive)
                {
                    return showVideoArchive(_showVideoArchive);
                }
            }
        }
    }
}
