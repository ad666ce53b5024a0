/*
 * Defines the outcomes that track map actions can produce as a closed set of result types, plus a
 * skip marker that carries no action. Producers build results through the static factory methods,
 * and streams of them are combined with Merge, which removes skip markers. Consumers then call
 * Match to run exactly one handler per result. The view model constructor takes no arguments and
 * does nothing.
 */
using System;
using System.Reactive;
using System.Reactive.Linq;

namespace Ixnotro.Storage.Ui.Results {
    class TrackMapImageViewModel {
        public TrackMapImageViewModel(
        ) {
        }

        public abstract class Result {
            /// <summary>
            /// Each override calls the one handler for its own case and passes its stored payload,
            /// so a caller covers every case at a single call site. The handler order is the same
            /// in every override.
            /// </summary>
            public abstract T Match<T>(
                Func<Unit, T> takeTrackMap,
                Func<Unit, T> resetTrackMap,
                Func<Unit, T> openTrackMapFolder,
                Func<byte[], T> saveTrackMap
            );


            /// <summary>
            /// Interleaves all given streams in the order items arrive and drops SkipResult
            /// instances, so subscribers only see the four handled cases; for example, streams
            /// emitting Take, Skip and Save yield Take then Save.
            /// </summary>
            public static IObservable<Result> Merge(
                params IObservable<Result>[] param
            ) => Observable.Merge(param).Where(it => !(it is SkipResult));

            /// <summary>
            /// Gives a producer a value to emit for input that should cause no action, which Merge
            /// then discards.
            /// </summary>
            public static Result SkipReturn() => new SkipResult();
            public static Result ReturnWithTakeTrackMap(
                Unit takeTrackMap
            ) => new TakeTrackMapResult(takeTrackMap);
            public static Result ReturnWithResetTrackMap(
                Unit resetTrackMap
            ) => new ResetTrackMapResult(resetTrackMap);

            public static Result ReturnWithOpenTrackMapFolder(
                Unit openTrackMapFolder
            ) => new OpenTrackMapFolderResult(openTrackMapFolder);

            public static Result ReturnWithSaveTrackMap(
            byte[] saveTrackMap
            ) => new SaveTrackMapResult(saveTrackMap);

            /// <summary>
            /// None of the handlers applies here, so Match returns default(T), for example null for
            /// a reference type or 0 for int.
            /// </summary>
            public class SkipResult : Result {
                public override T Match<T>(
                    Func<Unit, T> takeTrackMap,
                    Func<Unit, T> resetTrackMap,
                    Func<Unit, T> openTrackMapFolder,
                    Func<byte[], T> saveTrackMap) => default;
            }

            /// <summary>
            /// The Unit payload carries no data; it is kept only so this handler has the same
            /// Func&lt;Unit, T&gt; shape as the others.
            /// </summary>
            public class TakeTrackMapResult : Result {
                private readonly Unit _takeTrackMap;
                public TakeTrackMapResult(
                    Unit takeTrackMap
                ) {
                    _takeTrackMap = takeTrackMap;
                }

                public override T Match<T>(
                    Func<Unit, T> takeTrackMap,
                    Func<Unit, T> resetTrackMap,
                    Func<Unit, T> openTrackMapFolder,
                    Func<byte[], T> saveTrackMap
                ) => takeTrackMap(_takeTrackMap);
            }

            public class ResetTrackMapResult : Result {
                private readonly Unit _resetTrackMap;
                public ResetTrackMapResult(
                    Unit resetTrackMap
                ) {
                    _resetTrackMap = resetTrackMap;
                }

                public override T Match<T>(
                    Func<Unit, T> takeTrackMap,
                    Func<Unit, T> resetTrackMap,
                    Func<Unit, T> openTrackMapFolder,
                    Func<byte[], T> saveTrackMap
                ) => resetTrackMap(_resetTrackMap);
            }

            public class OpenTrackMapFolderResult : Result {
                private readonly Unit _openTrackMapFolder;
                public OpenTrackMapFolderResult(
                    Unit openTrackMapFolder
                ) {
                    _openTrackMapFolder = openTrackMapFolder;
                }

                public override T Match<T>(
                    Func<Unit, T> takeTrackMap,
                    Func<Unit, T> resetTrackMap,
                    Func<Unit, T> openTrackMapFolder,
                    Func<byte[], T> saveTrackMap
                ) => openTrackMapFolder(_openTrackMapFolder);
            }

            /// <summary>
            /// The field holds the same array reference the producer passed in, and Match hands
            /// that reference to the saveTrackMap handler.
            /// </summary>
            public class SaveTrackMapResult : Result {
                private readonly byte[] _saveTrackMap;
                public SaveTrackMapResult(
                    byte[] saveTrackMap
                ) {
                    _saveTrackMap = saveTrackMap;
                }

                public override T Match<T>(
                    Func<Unit, T> takeTrackMap,
                    Func<Unit, T> resetTrackMap,
                    Func<Unit, T> openTrackMapFolder,
                    Func<byte[], T> saveTrackMap
                ) => saveTrackMap(_saveTrackMap);
            }
        }
    }
}
