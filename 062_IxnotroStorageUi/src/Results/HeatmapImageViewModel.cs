/*
 * Models what the heatmap image view model can produce as a result union: a skip case, two cases
 * whose only payload is Unit (take snapshot and open heatmap folder), and one case that carries
 * the heatmap bytes to save. Results are built with the static factory methods and combined from
 * several streams with Merge, which removes skip results. They are then taken apart with Match,
 * which calls only the handler for the object's own case.
 */
using System;
using System.Reactive;
using System.Reactive.Linq;

namespace Ixnotro.Storage.Ui.Results
{
    class HeatmapImageViewModel
    {
        public HeatmapImageViewModel()
        {
        }
        
        public abstract class Result
        {
            #region Helper Functions

            /// <summary>
            /// Merges all sources into one stream in arrival order and filters out SkipResult. As
            /// with Rx Merge, an error from any source ends the combined stream.
            /// </summary>
            public static IObservable<Result> Merge(params IObservable<Result>[] param)
                => Observable.Merge(param)
                    .Where(it => it is not SkipResult);

            #endregion

            #region Constructors

            public static Result SkipReturn()
                => new Result.SkipResult();

            /// <summary>
            /// Unit carries no information, so the case itself is the signal. Any Unit value, such
            /// as Unit.Default, behaves the same.
            /// </summary>
            public static Result ReturnWithTakeSnapshot(Unit takeSnapshot)
                => new Result.TakeSnapshotResult(takeSnapshot);

            public static Result ReturnWithOpenHeatmapFolder(Unit openHeatmapFolder)
                => new Result.OpenHeatmapFolderResult(openHeatmapFolder);

            /// <summary>
            /// The array reference is stored, not copied, so later writes to the caller's array are
            /// seen by the saveHeatmap handler.
            /// </summary>
            public static Result ReturnWithSaveHeatmap(byte[] saveHeatmap)
                => new Result.SaveHeatmapResult(saveHeatmap);

            #endregion

            #region Routes

            /// <summary>
            /// The three handlers are matched by position. The first two have the same type, so
            /// swapping them in a call still compiles but routes snapshot and open-folder results
            /// to the wrong handler.
            /// </summary>
            public abstract T Match<T>(Func<Unit, T> takeSnapshot, Func<Unit, T> openHeatmapFolder,
                Func<byte[], T> saveHeatmap);

            protected Result()
            {
            }

            #endregion

            #region Sub-Classes

            public class SkipResult : Result
            {
                /// <summary>
                /// Calls no handler and yields default(T), for example null when T is a reference
                /// type or false when T is bool.
                /// </summary>
                public override T Match<T>(Func<Unit, T> takeSnapshot, Func<Unit, T> openHeatmapFolder,
                    Func<byte[], T> saveHeatmap)
                    => default;
            }

            public class TakeSnapshotResult : Result
            {
                readonly Unit _takeSnapshot;

                public TakeSnapshotResult(Unit takeSnapshot)
                {
                    _takeSnapshot = takeSnapshot;
                }

                public override T Match<T>(Func<Unit, T> takeSnapshot, Func<Unit, T> openHeatmapFolder,
                    Func<byte[], T> saveHeatmap)
                    => takeSnapshot(_takeSnapshot);
            }

            public class OpenHeatmapFolderResult : Result
            {
                readonly Unit _openHeatmapFolder;

                public OpenHeatmapFolderResult(Unit openHeatmapFolder)
                {
                    _openHeatmapFolder = openHeatmapFolder;
                }

                public override T Match<T>(Func<Unit, T> takeSnapshot, Func<Unit, T> openHeatmapFolder,
                    Func<byte[], T> saveHeatmap)
                    => openHeatmapFolder(_openHeatmapFolder);
            }

            public class SaveHeatmapResult : Result
            {
                /// <summary>
                /// Holds the same array instance that was given to the constructor. It may be null,
                /// since no check is made.
                /// </summary>
                readonly byte[] _saveHeatmap;

                public SaveHeatmapResult(byte[] saveHeatmap)
                {
                    _saveHeatmap = saveHeatmap;
                }

                /// <summary>
                /// Passes the stored bytes unchanged to the third handler only.
                /// </summary>
                public override T Match<T>(Func<Unit, T> takeSnapshot, Func<Unit, T> openHeatmapFolder,
                    Func<byte[], T> saveHeatmap)
                    => saveHeatmap(_saveHeatmap);
            }

            #endregion
        }
    }
}
