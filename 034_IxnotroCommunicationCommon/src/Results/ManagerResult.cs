using System;
using System.Reactive;
using System.Reactive.Linq;
using Ixnotro.Communication.Common.Types;
using Ixnotro.Common.Records;

namespace Ixnotro.Communication.Common.Results
{
    public class ManagerResult
    {
        /// <summary>
        /// Closed set of manager reply kinds; each subclass holds one payload and hands it to the
        /// one matching callback of Match, so a caller must supply a handler for every kind.
        /// </summary>
        public abstract class Result
        {

            /// <summary>
            /// Skip placeholders are dropped after merging, so subscribers only see real replies.
            /// Errors and completion follow Observable.Merge: one failing source fails the merged
            /// stream.
            /// </summary>
            public static IObservable<Result> Merge(params IObservable<Result>[] param)
            {
                return Observable.Merge(param).Where(it => !(it is SkipResult));
            }

            /// <summary>
            /// Placeholder for a source that has nothing to report; Merge removes it, so it only
            /// reaches a subscriber when it is matched outside Merge.
            /// </summary>
            public static Result SkipReturn()
            {
                return new SkipResult();
            }

            public static Result ReturnWithLogs(Unit logs)
            {
                return new LogsResult(logs);
            }

            public static Result ReturnWithSnapshot(Guid snapshot)
            {
                return new SnapshotResult(snapshot);
            }

            public static Result ReturnWithRequestStoredSnapshot(StoredSnapshotInfo requestStoredSnapshot)
            {
                return new RequestStoredSnapshotResult(requestStoredSnapshot);
            }

            public static Result ReturnWithRequestInit(Guid requestInit)
            {
                return new RequestInitResult(requestInit);
            }

            public static Result ReturnWithPaid(GuidValueRecord<int>[] paid)
            {
                return new PaidResult(paid);
            }


            /// <summary>
            /// Exactly one callback runs, chosen by the runtime subclass; the others are ignored
            /// and may be null.
            /// </summary>
            public abstract T Match<T>(
                Func<Unit, T> logs,
                Func<Guid, T> snapshot,
                Func<StoredSnapshotInfo, T> requestStoredSnapshot,
                Func<Guid, T> requestInit,
                Func<GuidValueRecord<int>[], T> paid
                );


            /// <summary>
            /// Invokes no callback and yields default(T), e.g. null for reference types or 0 for
            /// int, so a caller matching a skip directly cannot tell it from a real zero or null
            /// result.
            /// </summary>
            public class SkipResult : Result
            {
                public override T Match<T>(Func<Unit, T> logs, Func<Guid, T> snapshot, Func<StoredSnapshotInfo, T> requestStoredSnapshot, Func<Guid, T> requestInit, Func<GuidValueRecord<int>[], T> paid)
                {
                    return default(T);
                }
            }

            public class LogsResult : Result
            {
                private readonly Unit _logs;
                public LogsResult(Unit logs)
                {
                    _logs = logs;
                }

                public override T Match<T>(Func<Unit, T> logs, Func<Guid, T> snapshot, Func<StoredSnapshotInfo, T> requestStoredSnapshot, Func<Guid, T> requestInit, Func<GuidValueRecord<int>[], T> paid)
                {
                    return logs(_logs);
                }
            }

            public class SnapshotResult : Result
            {
                private readonly Guid _snapshot;
                public SnapshotResult(Guid snapshot)
                {
                    _snapshot = snapshot;
                }

                public override T Match<T>(Func<Unit, T> logs, Func<Guid, T> snapshot, Func<StoredSnapshotInfo, T> requestStoredSnapshot, Func<Guid, T> requestInit, Func<GuidValueRecord<int>[], T> paid)
                {
                    return snapshot(_snapshot);
                }
            }

            public class RequestStoredSnapshotResult : Result
            {
                private readonly StoredSnapshotInfo _requestStoredSnapshot;
                public RequestStoredSnapshotResult(StoredSnapshotInfo requestStoredSnapshot)
                {
                    _requestStoredSnapshot = requestStoredSnapshot;
                }

                public override T Match<T>(Func<Unit, T> logs, Func<Guid, T> snapshot, Func<StoredSnapshotInfo, T> requestStoredSnapshot, Func<Guid, T> requestInit, Func<GuidValueRecord<int>[], T> paid)
                {
                    return requestStoredSnapshot(_requestStoredSnapshot);
                }
            }

            public class RequestInitResult : Result
            {
                private readonly Guid _requestInit;
                public RequestInitResult(Guid requestInit)
                {
                    _requestInit = requestInit;
                }

                public override T Match<T>(Func<Unit, T> logs, Func<Guid, T> snapshot, Func<StoredSnapshotInfo, T> requestStoredSnapshot, Func<Guid, T> requestInit, Func<GuidValueRecord<int>[], T> paid)
                {
                    return requestInit(_requestInit);
                }
            }

            public class PaidResult : Result
            {
                /// <summary>
                /// The array reference is kept as given, not copied; changes made by the caller
                /// afterwards show through, and a null array reaches the callback unchanged.
                /// </summary>
                private readonly GuidValueRecord<int>[] _paid;
                public PaidResult(GuidValueRecord<int>[] paid)
                {
                    _paid = paid;
                }

                public override T Match<T>(Func<Unit, T> logs, Func<Guid, T> snapshot, Func<StoredSnapshotInfo, T> requestStoredSnapshot, Func<Guid, T> requestInit, Func<GuidValueRecord<int>[], T> paid)
                {
                    return paid(_paid);
                }
            }
        }
    }
}
