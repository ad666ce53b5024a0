/*
 * Wraps the one outcome a database events view reports beyond skipping: an array of storage events
 * to export. ReturnWithExport builds it, and Match hands the stored array to the export handler.
 * Merge combines result streams and drops skip values, so side-effect streams can share the merge.
 */
using System;
using System.Reactive.Linq;
using Ixnotro.Storage.Interfaces.Types;

namespace Ixnotro.Storage.Ui.Results
{
    internal class DBEventsViewModel
    {
        public abstract class Result
        {
            public abstract T Match<T>(Func<StorageEventModel[], T> export);

            public static IObservable<DBEventsViewModel.Result> Merge(
                params IObservable<DBEventsViewModel.Result>[] param)
            {
                // Filters by type, so only SkipResult instances are removed. Export results pass
                // even when their array is empty or null.
                return Observable.Merge(param).Where(it => !(it is SkipResult));
            }

            public static DBEventsViewModel.Result SkipReturn()
            {
                return new SkipResult();
            }

            public static DBEventsViewModel.Result ReturnWithExport(StorageEventModel[] export)
            {
                return new ExportResult(export);
            }

            public class SkipResult : DBEventsViewModel.Result
            {
                public override T Match<T>(Func<StorageEventModel[], T> export)
                {
                    // Calls no handler and gives default(T), which is null when T is a reference
                    // type.
                    return default(T);
                }
            }

            public class ExportResult : DBEventsViewModel.Result
            {
                private readonly StorageEventModel[] _export;

                public ExportResult(StorageEventModel[] export)
                {
                    // Keeps the caller's array reference rather than a copy. Later edits to that
                    // array show up in what Match passes on.
                    _export = export;
                }

                public override T Match<T>(Func<StorageEventModel[], T> export)
                {
                    return export(_export);
                }
            }
        }
    }
}
