/*
 * Wraps the one non-skip outcome a histogram view reports: an array of zone histograms to export.
 * ReturnWithExport creates it, and Match forwards the stored array to the export handler. Merge
 * joins result streams and drops skip values, so side-effect-only streams add nothing downstream.
 */
using System;
using System.Reactive.Linq;
using Ixnotro.Communication.Common.Types;

namespace Ixnotro.Storage.Ui.Results
{
    internal class DBHistogramsViewModel
    {
        public abstract class Result
        {
            public abstract T Match<T>(Func<ZoneHistogram[], T> export);

            public static IObservable<DBHistogramsViewModel.Result> Merge(
                params IObservable<DBHistogramsViewModel.Result>[] param)
            {
                // Removes skip values by type test. An export result holding an empty or null
                // array still passes.
                return Observable.Merge(param).Where(it => !(it is SkipResult));
            }

            public static DBHistogramsViewModel.Result SkipReturn()
            {
                return new SkipResult();
            }

            public static DBHistogramsViewModel.Result ReturnWithExport(ZoneHistogram[] export)
            {
                return new ExportResult(export);
            }

            public class SkipResult : DBHistogramsViewModel.Result
            {
                public override T Match<T>(Func<ZoneHistogram[], T> export)
                {
                    // No handler runs. The result is default(T), for instance null or 0.
                    return default(T);
                }
            }

            public class ExportResult : DBHistogramsViewModel.Result
            {
                private readonly ZoneHistogram[] _export;

                public ExportResult(ZoneHistogram[] export)
                {
                    // The array reference is stored as given, not copied. Changes the caller makes
                    // to the array afterwards are visible to Match.
                    _export = export;
                }

                public override T Match<T>(Func<ZoneHistogram[], T> export)
                {
                    return export(_export);
                }
            }
        }
    }
}
