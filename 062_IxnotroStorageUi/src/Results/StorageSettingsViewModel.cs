/*
 * Models the outcomes of the storage settings view: nothing, a request tied to the recording path,
 * or one tied to the snapshot path. Each non-skip case carries a path string. Match calls the
 * handler for the case, and Merge joins result streams while dropping skips. The settings view
 * model's Start builds its output stream from these, turning its property-update streams into
 * skips so only the two select cases reach subscribers.
 */
using System;
using System.Reactive.Linq;

namespace Ixnotro.Storage.Ui.Results
{
    internal class StorageSettingsViewModel
    {
        public abstract class Result
        {
            /// <summary>
            /// Both handlers take a string, so swapping the recording and snapshot lambdas at a
            /// call site still compiles. The recording handler must come first.
            /// </summary>
            public abstract T Match<T>(Func<string, T> selectRecording, Func<string, T> selectSnapshot);

            public static IObservable<StorageSettingsViewModel.Result> Merge(
                params IObservable<StorageSettingsViewModel.Result>[] param)
            {
                // Skip values are removed by type test. A select result carrying a null or empty
                // path is still emitted.
                return Observable.Merge(param).Where(it => !(it is SkipResult));
            }

            public static StorageSettingsViewModel.Result SkipReturn()
            {
                return new SkipResult();
            }

            public static StorageSettingsViewModel.Result ReturnWithSelectRecording(string selectRecording)
            {
                return new SelectRecordingResult(selectRecording);
            }

            public static StorageSettingsViewModel.Result ReturnWithSelectSnapshot(string selectSnapshot)
            {
                return new SelectSnapshotResult(selectSnapshot);
            }

            public class SkipResult : StorageSettingsViewModel.Result
            {
                public override T Match<T>(Func<string, T> selectRecording, Func<string, T> selectSnapshot)
                {
                    // Calls neither handler and returns default(T), which is null when T is
                    // string.
                    return default(T);
                }
            }

            public class SelectRecordingResult : StorageSettingsViewModel.Result
            {
                private readonly string _selectRecording;

                public SelectRecordingResult(string selectRecording)
                {
                    _selectRecording = selectRecording;
                }

                public override T Match<T>(Func<string, T> selectRecording, Func<string, T> selectSnapshot)
                {
                    // Passes the stored recording path unchanged; the value is the one read when
                    // the result was created.
                    return selectRecording(_selectRecording);
                }
            }

            public class SelectSnapshotResult : StorageSettingsViewModel.Result
            {
                private readonly string _selectSnapshot;

                public SelectSnapshotResult(string selectSnapshot)
                {
                    _selectSnapshot = selectSnapshot;
                }

                public override T Match<T>(Func<string, T> selectRecording, Func<string, T> selectSnapshot)
                {
                    // Calls only the second handler, with the snapshot path captured at creation
                    // time.
                    return selectSnapshot(_selectSnapshot);
                }
            }
        }
    }
}
