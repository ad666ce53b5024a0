/*
 * Result of a data recycler step, as one of three cases: skip, remove given media, or clear a
 * channel's data older than a time. Callers handle a result through Match, passing one function
 * per case; Merge combines result streams and drops skips, so subscribers only see results that
 * need work.
 */
using System;
using System.Reactive.Concurrency;
using System.Reactive.Linq;

using Ixnotro.Common.Types;
using Ixnotro.Core.Interfaces.Records;

namespace Ixnotro.Storage.Results
{
    public class DataRecyclerResult
    {
        public abstract class Result
        {
            /// <summary>
            /// Calls the function for this instance's case with its record and returns what that
            /// function gives.
            /// </summary>
            public abstract T Match<T>(Func<ChanIdValueRecord<MediaStoragePack[]>, T> removeMedia,
                     Func<ChanIdValueRecord<DateTime>, T> clearData);

            /// <summary>
            /// A SkipResult from any source is filtered out; the others pass on in arrival order.
            /// </summary>
            public static IObservable<Result> Merge(params IObservable<Result>[] param)
                  => Observable.Merge(param)
                                  .Where(it => (it is SkipResult) == false);

            public static Result SkipReturn() => new SkipResult();

            public static Result ReturnWithRemoveMedia(ChanIdValueRecord<MediaStoragePack[]> removeMedia) =>
                new RemoveMediaResult(removeMedia);

            public static Result ReturnWithClearData(ChanIdValueRecord<DateTime> clearData) =>
              new ClearDataResult(clearData);

            public class SkipResult : Result
            {
                /// <summary>
                /// Calls neither function and returns default(T), for example null for a reference
                /// type.
                /// </summary>
                public override T Match<T>(Func<ChanIdValueRecord<MediaStoragePack[]>, T> removeMedia, 
                    Func<ChanIdValueRecord<DateTime>, T> clearData) => default(T);
            }

            public class RemoveMediaResult : Result
            {
                private readonly ChanIdValueRecord<MediaStoragePack[]> _removeMedia;

                public RemoveMediaResult(ChanIdValueRecord<MediaStoragePack[]> removeMedia) =>
                    _removeMedia = removeMedia;

                public override T Match<T>(
                    Func<ChanIdValueRecord<MediaStoragePack[]>, T> removeMedia, 
                    Func<ChanIdValueRecord<DateTime>, T> clearData) => removeMedia(_removeMedia);
            }

            public class ClearDataResult : Result
            {
                private readonly ChanIdValueRecord<DateTime> _clearData;

                public ClearDataResult(ChanIdValueRecord<DateTime> clearData) =>
                    _clearData = clearData;

                public override T Match<T>(
                    Func<ChanIdValueRecord<MediaStoragePack[]>, T> removeMedia, 
                    Func<ChanIdValueRecord<DateTime>, T> clearData) => clearData(_clearData);
            }
        }
    }
}
