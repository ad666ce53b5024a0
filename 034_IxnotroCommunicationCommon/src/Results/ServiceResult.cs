using System;
using System.Reactive;
using System.Reactive.Linq;
using Ixnotro.Communication.Common.Types;
using Ixnotro.Common.Records;

namespace Ixnotro.Communication.Common.Results
{
    public class ServiceResult
    {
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

            public static Result ReturnWithRequestSnapshot(Guid requestSnapshot)
            {
                return new RequestSnapshotResult(requestSnapshot);
            }

            public static Result ReturnWithRequestStoredSnapshot(StoredSnapshotInfo requestStoredSnapshot)
            {
                return new RequestStoredSnapshotResult(requestStoredSnapshot);
            }

            public static Result ReturnWithPaid(GuidValueRecord<int>[] paid)
            {
                return new PaidResult(paid);
            }

            public static Result ReturnWithRequestInit(Guid requestInit)
            {
                return new RequestInitResult(requestInit);
            }

            public static Result ReturnWithRequestProfile(Guid requestProfile)
            {
                return new RequestProfileResult(requestProfile);
            }

            public static Result ReturnWithRequestLogs(Unit requestLogs)
            {
                return new RequestLogsResult(requestLogs);
            }

            public static Result ReturnWithUiPassword(uint uiPassword)
            {
                return new UiPasswordResult(uiPassword);
            }


            /// <summary>
            /// Exactly one callback runs, chosen by the runtime subclass. The parameter order
            /// differs from the manager side's Match, so handlers cannot be reused by position.
            /// </summary>
            public abstract T Match<T>(
                Func<Guid, T> requestSnapshot,
                Func<StoredSnapshotInfo, T> requestStoredSnapshot,
                Func<GuidValueRecord<int>[], T> paid,
                Func<Guid, T> requestInit,
                Func<Guid, T> requestProfile,
                Func<Unit, T> requestLogs,
                Func<uint, T> uiPassword
                );


            /// <summary>
            /// Invokes no callback and yields default(T), so matching a skip directly gives null or
            /// zero without signalling which kind it was.
            /// </summary>
            public class SkipResult : Result
            {
                public override T Match<T>(Func<Guid, T> requestSnapshot, Func<StoredSnapshotInfo, T> requestStoredSnapshot, Func<GuidValueRecord<int>[], T> paid, Func<Guid, T> requestInit, Func<Guid, T> requestProfile, Func<Unit, T> requestLogs, Func<uint, T> uiPassword)
                {
                    return default(T);
                }
            }

            public class RequestSnapshotResult : Result
            {
                private readonly Guid _requestSnapshot;
                public RequestSnapshotResult(Guid requestSnapshot)
                {
                    _requestSnapshot = requestSnapshot;
                }

                public override T Match<T>(Func<Guid, T> requestSnapshot, Func<StoredSnapshotInfo, T> requestStoredSnapshot, Func<GuidValueRecord<int>[], T> paid, Func<Guid, T> requestInit, Func<Guid, T> requestProfile, Func<Unit, T> requestLogs, Func<uint, T> uiPassword)
                {
                    return requestSnapshot(_requestSnapshot);
                }
            }

            public class RequestStoredSnapshotResult : Result
            {
                private readonly StoredSnapshotInfo _requestStoredSnapshot;
                public RequestStoredSnapshotResult(StoredSnapshotInfo requestStoredSnapshot)
                {
                    _requestStoredSnapshot = requestStoredSnapshot;
                }

                public override T Match<T>(Func<Guid, T> requestSnapshot, Func<StoredSnapshotInfo, T> requestStoredSnapshot, Func<GuidValueRecord<int>[], T> paid, Func<Guid, T> requestInit, Func<Guid, T> requestProfile, Func<Unit, T> requestLogs, Func<uint, T> uiPassword)
                {
                    return requestStoredSnapshot(_requestStoredSnapshot);
                }
            }


            public class PaidResult : Result
            {
                /// <summary>
                /// The array reference is kept as given, not copied; a null array reaches the
                /// callback unchanged.
                /// </summary>
                private readonly GuidValueRecord<int>[] _paid;
                public PaidResult(GuidValueRecord<int>[] paid)
                {
                    _paid = paid;
                }

                public override T Match<T>(Func<Guid, T> requestSnapshot, Func<StoredSnapshotInfo, T> requestStoredSnapshot, Func<GuidValueRecord<int>[], T> paid, Func<Guid, T> requestInit, Func<Guid, T> requestProfile, Func<Unit, T> requestLogs, Func<uint, T> uiPassword)
                {
                    return paid(_paid);
                }
            }

            public class RequestInitResult : Result
            {
                private readonly Guid _requestInit;
                public RequestInitResult(Guid requestInit)
                {
                    _requestInit = requestInit;
                }

                public override T Match<T>(Func<Guid, T> requestSnapshot, Func<StoredSnapshotInfo, T> requestStoredSnapshot, Func<GuidValueRecord<int>[], T> paid, Func<Guid, T> requestInit, Func<Guid, T> requestProfile, Func<Unit, T> requestLogs, Func<uint, T> uiPassword)
                {
                    return requestInit(_requestInit);
                }
            }

            public class RequestProfileResult : Result
            {
                private readonly Guid _requestProfile;
                public RequestProfileResult(Guid requestProfile)
                {
                    _requestProfile = requestProfile;
                }

                public override T Match<T>(Func<Guid, T> requestSnapshot, Func<StoredSnapshotInfo, T> requestStoredSnapshot, Func<GuidValueRecord<int>[], T> paid, Func<Guid, T> requestInit, Func<Guid, T> requestProfile, Func<Unit, T> requestLogs, Func<uint, T> uiPassword)
                {
                    return requestProfile(_requestProfile);
                }
            }

            public class RequestLogsResult : Result
            {
                private readonly Unit _requestLogs;
                public RequestLogsResult(Unit requestLogs)
                {
                    _requestLogs = requestLogs;
                }

                public override T Match<T>(Func<Guid, T> requestSnapshot, Func<StoredSnapshotInfo, T> requestStoredSnapshot, Func<GuidValueRecord<int>[], T> paid, Func<Guid, T> requestInit, Func<Guid, T> requestProfile, Func<Unit, T> requestLogs, Func<uint, T> uiPassword)
                {
                    return requestLogs(_requestLogs);
                }
            }

            public class UiPasswordResult : Result
            {
                /// <summary>
                /// Passed to the callback as stored, with no range check; any uint value, including
                /// 0, is accepted.
                /// </summary>
                private readonly uint _uiPassword;

                public UiPasswordResult(uint uiPassword)
                {
                    _uiPassword = uiPassword;
                }

                public override T Match<T>(Func<Guid, T> requestSnapshot, Func<StoredSnapshotInfo, T> requestStoredSnapshot, Func<GuidValueRecord<int>[], T> paid, Func<Guid, T> requestInit, Func<Guid, T> requestProfile, Func<Unit, T> requestLogs, Func<uint, T> uiPassword)
                {
                    return uiPassword(_uiPassword);
                }
            }
        }
    }
}
