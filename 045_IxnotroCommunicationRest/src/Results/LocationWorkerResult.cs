/*
 * Represents a set of outcomes as subclasses of Result, each holding one typed payload that is
 * read only through Match. Match takes one handler per outcome and calls just the handler for its
 * own case. The static factories build each case and return it typed as Result. Merge combines
 * several outcome streams into one and drops SkipResult values along the way, so SkipResult works
 * as a placeholder that subscribers of the merged stream do not see. Match arguments are
 * positional, so its eleven handler parameters must stay in the same order in the abstract
 * declaration and in every override.
 */
using System;
using System.Reactive;
using System.Reactive.Linq;
using Ixnotro.Common.Records;
using Ixnotro.Communication.Common.Types;

namespace Ixnotro.Communication.Rest.Results
{
    public class LocationWorkerResult
    {
        /// <summary>
        /// Adding a case means adding a handler parameter to this abstract Match and to every
        /// override below, because an override's signature must match exactly; a new subclass also
        /// needs its own factory to be built through the same Result-typed style.
        /// </summary>
        public abstract class Result
        {
            /// <summary>
            /// Each concrete case forwards its stored payload to the one handler that belongs to it
            /// and returns that handler's result, leaving the other ten handlers uncalled; for
            /// example new UiPasswordResult(1234).Match(..., uiPassword: p =&gt; p.ToString(), ...)
            /// returns "1234".
            /// </summary>
            public abstract T Match<T>(
                Func<Unit, T> logs,
                Func<Unit, T> logout,
                Func<string,T> requestSnapshot,
                Func<StoredSnapshotInfo, T> requestStoredSnapshot,
                Func<StringValueRecord<int>[], T> paid,
                Func<string, T>  requestProfile,
                Func<uint, T>  uiPassword,
                Func<uint, T>  locPermissions,
                Func<string, T> locationName,
                Func<int[], T>  eventTypes,
                Func<Unit, T> restart);

            /// <summary>
            /// Placeholder case with no payload; Merge filters it out, so a source can emit it for
            /// an input that yields no outcome without any subscriber of the merged stream seeing
            /// it.
            /// </summary>
            public class SkipResult : Result
            {
                /// <summary>
                /// Calls none of the handlers and returns default(T), which is null for a reference
                /// type such as string and 0 for int, so code that calls Match on a SkipResult
                /// outside Merge must be ready for that value.
                /// </summary>
                public override T Match<T>(
                Func<Unit, T> logs,
                Func<Unit, T> logout,
                Func<string,T> requestSnapshot,
                Func<StoredSnapshotInfo, T> requestStoredSnapshot,
                Func<StringValueRecord<int>[], T> paid,
                Func<string, T>  requestProfile,
                Func<uint, T>  uiPassword,
                Func<uint, T>  locPermissions,
                Func<string, T> locationName,
                Func<int[], T>  eventTypes,
                Func<Unit, T> restart)
                => default;

            }

            public class LogsResult : Result
            {
                /// <summary>
                /// Unit carries no information, so the logs handler learns only that this case
                /// occurred; the stored value is passed through unchanged.
                /// </summary>
                private readonly Unit _logs;

                public LogsResult(Unit logs)
                {
                    _logs = logs;
                }

                public override T Match<T>(
                    Func<Unit, T> logs,
                    Func<Unit, T> logout,
                    Func<string, T> requestSnapshot,
                    Func<StoredSnapshotInfo, T> requestStoredSnapshot,
                    Func<StringValueRecord<int>[], T> paid,
                    Func<string, T> requestProfile,
                    Func<uint, T> uiPassword,
                    Func<uint, T> locPermissions,
                    Func<string, T> locationName,
                    Func<int[], T> eventTypes,
                    Func<Unit, T> restart)
                    => logs(_logs);
            }

            public class LogoutResult : Result
            {
                private readonly Unit _logout;

                public LogoutResult(Unit logout)
                {
                    _logout = logout;
                }

                public override T Match<T>(
                    Func<Unit, T> logs,
                    Func<Unit, T> logout,
                    Func<string, T> requestSnapshot,
                    Func<StoredSnapshotInfo, T> requestStoredSnapshot,
                    Func<StringValueRecord<int>[], T> paid,
                    Func<string, T> requestProfile,
                    Func<uint, T> uiPassword,
                    Func<uint, T> locPermissions,
                    Func<string, T> locationName,
                    Func<int[], T> eventTypes,
                    Func<Unit, T> restart)
                    => logout(_logout);
            }

            public class RequestSnapshotResult : Result
            {
                private readonly string _requestSnapshot;

                /// <summary>
                /// No constructor checks its argument, so a null string is stored and later handed
                /// as is to the requestSnapshot handler.
                /// </summary>
                public RequestSnapshotResult(string requestSnapshot)
                {
                    _requestSnapshot = requestSnapshot;
                }

                public override T Match<T>(
                    Func<Unit, T> logs,
                    Func<Unit, T> logout,
                    Func<string, T> requestSnapshot,
                    Func<StoredSnapshotInfo, T> requestStoredSnapshot,
                    Func<StringValueRecord<int>[], T> paid,
                    Func<string, T> requestProfile,
                    Func<uint, T> uiPassword,
                    Func<uint, T> locPermissions,
                    Func<string, T> locationName,
                    Func<int[], T> eventTypes,
                    Func<Unit, T> restart)
                    => requestSnapshot(_requestSnapshot);
            }

            /// <summary>
            /// Dispatches to requestStoredSnapshot, not requestSnapshot, so the two request forms
            /// reach different handlers even though one carries a string and the other a
            /// StoredSnapshotInfo.
            /// </summary>
            public class RequestStoredSnapshotResult : Result
            {
                private readonly StoredSnapshotInfo _requestStoredSnapshot;

                public RequestStoredSnapshotResult(StoredSnapshotInfo requestStoredSnapshot)
                {
                    _requestStoredSnapshot = requestStoredSnapshot;
                }

                public override T Match<T>(
                    Func<Unit, T> logs,
                    Func<Unit, T> logout,
                    Func<string, T> requestSnapshot,
                    Func<StoredSnapshotInfo, T> requestStoredSnapshot,
                    Func<StringValueRecord<int>[], T> paid,
                    Func<string, T> requestProfile,
                    Func<uint, T> uiPassword,
                    Func<uint, T> locPermissions,
                    Func<string, T> locationName,
                    Func<int[], T> eventTypes,
                    Func<Unit, T> restart)
                    => requestStoredSnapshot(_requestStoredSnapshot);
            }

            public class PaidResult : Result
            {
                /// <summary>
                /// The array reference is stored, not a copy, so later changes the creator makes to
                /// its elements are seen by the paid handler; an empty array is still a valid
                /// payload and still dispatches to paid.
                /// </summary>
                private readonly StringValueRecord<int>[] _paid;

                public PaidResult(StringValueRecord<int>[] paid)
                {
                    _paid = paid;
                }

                public override T Match<T>(
                    Func<Unit, T> logs,
                    Func<Unit, T> logout,
                    Func<string, T> requestSnapshot,
                    Func<StoredSnapshotInfo, T> requestStoredSnapshot,
                    Func<StringValueRecord<int>[], T> paid,
                    Func<string, T> requestProfile,
                    Func<uint, T> uiPassword,
                    Func<uint, T> locPermissions,
                    Func<string, T> locationName,
                    Func<int[], T> eventTypes,
                    Func<Unit, T> restart)
                    => paid(_paid);
            }

            public class RequestProfileResult : Result
            {
                private readonly string _requestProfile;

                public RequestProfileResult(string requestProfile)
                {
                    _requestProfile = requestProfile;
                }

                public override T Match<T>(
                    Func<Unit, T> logs,
                    Func<Unit, T> logout,
                    Func<string, T> requestSnapshot,
                    Func<StoredSnapshotInfo, T> requestStoredSnapshot,
                    Func<StringValueRecord<int>[], T> paid,
                    Func<string, T> requestProfile,
                    Func<uint, T> uiPassword,
                    Func<uint, T> locPermissions,
                    Func<string, T> locationName,
                    Func<int[], T> eventTypes,
                    Func<Unit, T> restart)
                    => requestProfile(_requestProfile);
            }

            /// <summary>
            /// UiPasswordResult and LocPermissionsResult both carry a uint and differ only in which
            /// handler Match calls, so swapping the uiPassword and locPermissions arguments at a
            /// positional call site still compiles but routes each value to the other handler.
            /// </summary>
            public class UiPasswordResult : Result
            {
                private readonly uint _uiPassword;

                public UiPasswordResult(uint uiPassword)
                {
                    _uiPassword = uiPassword;
                }

                public override T Match<T>(
                    Func<Unit, T> logs,
                    Func<Unit, T> logout,
                    Func<string, T> requestSnapshot,
                    Func<StoredSnapshotInfo, T> requestStoredSnapshot,
                    Func<StringValueRecord<int>[], T> paid,
                    Func<string, T> requestProfile,
                    Func<uint, T> uiPassword,
                    Func<uint, T> locPermissions,
                    Func<string, T> locationName,
                    Func<int[], T> eventTypes,
                    Func<Unit, T> restart)
                    => uiPassword(_uiPassword);
            }

            public class LocPermissionsResult : Result
            {
                private readonly uint _locPermissions;

                public LocPermissionsResult(uint locPermissions)
                {
                    _locPermissions = locPermissions;
                }

                public override T Match<T>(
                    Func<Unit, T> logs,
                    Func<Unit, T> logout,
                    Func<string, T> requestSnapshot,
                    Func<StoredSnapshotInfo, T> requestStoredSnapshot,
                    Func<StringValueRecord<int>[], T> paid,
                    Func<string, T> requestProfile,
                    Func<uint, T> uiPassword,
                    Func<uint, T> locPermissions,
                    Func<string, T> locationName,
                    Func<int[], T> eventTypes,
                    Func<Unit, T> restart)
                    => locPermissions(_locPermissions);
            }

            /// <summary>
            /// Three handlers, requestSnapshot, requestProfile and locationName, share
            /// Func&lt;string, T&gt;, so at a positional call site their order is the only thing
            /// that keeps them apart.
            /// </summary>
            public class LocationNameResult : Result
            {
                private readonly string _locationName;

                public LocationNameResult(string locationName)
                {
                    _locationName = locationName;
                }

                public override T Match<T>(
                    Func<Unit, T> logs,
                    Func<Unit, T> logout,
                    Func<string, T> requestSnapshot,
                    Func<StoredSnapshotInfo, T> requestStoredSnapshot,
                    Func<StringValueRecord<int>[], T> paid,
                    Func<string, T> requestProfile,
                    Func<uint, T> uiPassword,
                    Func<uint, T> locPermissions,
                    Func<string, T> locationName,
                    Func<int[], T> eventTypes,
                    Func<Unit, T> restart)
                    => locationName(_locationName);
            }

            public class EventTypesResult : Result
            {
                /// <summary>
                /// Stored by reference like the paid array; an empty int[] still dispatches to
                /// eventTypes.
                /// </summary>
                private readonly int[] _eventTypes;

                public EventTypesResult(int[] eventTypes)
                {
                    _eventTypes = eventTypes;
                }

                public override T Match<T>(
                    Func<Unit, T> logs,
                    Func<Unit, T> logout,
                    Func<string, T> requestSnapshot,
                    Func<StoredSnapshotInfo, T> requestStoredSnapshot,
                    Func<StringValueRecord<int>[], T> paid,
                    Func<string, T> requestProfile,
                    Func<uint, T> uiPassword,
                    Func<uint, T> locPermissions,
                    Func<string, T> locationName,
                    Func<int[], T> eventTypes,
                    Func<Unit, T> restart)
                    => eventTypes(_eventTypes);
            }

            /// <summary>
            /// Third Unit-carrying case beside LogsResult and LogoutResult; those three handlers
            /// share Func&lt;Unit, T&gt;, so they too are told apart only by position.
            /// </summary>
            public class RestartResult : Result
            {
                private readonly Unit _restart;

                public RestartResult(Unit restart)
                {
                    _restart = restart;
                }

                public override T Match<T>(
                    Func<Unit, T> logs,
                    Func<Unit, T> logout,
                    Func<string, T> requestSnapshot,
                    Func<StoredSnapshotInfo, T> requestStoredSnapshot,
                    Func<StringValueRecord<int>[], T> paid,
                    Func<string, T> requestProfile,
                    Func<uint, T> uiPassword,
                    Func<uint, T> locPermissions,
                    Func<string, T> locationName,
                    Func<int[], T> eventTypes,
                    Func<Unit, T> restart)
                    => restart(_restart);
            }

            /// <summary>
            /// Subscribes to all given sources through Observable.Merge, forwarding their values in
            /// arrival order, and drops any value that is a SkipResult, where the is test also
            /// matches subclasses of it. For example, sources emitting [Logs, Skip] and
            /// [LocationName("A")] yield only the Logs and LocationName outcomes, interleaved by
            /// timing. The merged stream completes once all sources complete and fails as soon as
            /// any source fails.
            /// </summary>
            public static IObservable<Result> Merge(params IObservable<Result>[] returnValues)
                => Observable.Merge(returnValues).Where(it => !(it is SkipResult));

            /// <summary>
            /// Returns a new instance on each call; Merge tests by type, not identity, so separate
            /// instances are filtered alike.
            /// </summary>
            public static Result SkipReturn()
                => new SkipResult();
            
            /// <summary>
            /// Each factory wraps its argument in the matching case and types the result as Result,
            /// so a single expression can choose between outcomes, such as a conditional picking
            /// ReturnWithLogs(Unit.Default) or SkipReturn().
            /// </summary>
            public static Result ReturnWithLogs(Unit logs) => new LogsResult(logs);

            public static Result ReturnWithLogout(Unit logout) => new LogoutResult(logout);

            /// <summary>
            /// Like the other factories, this passes its argument through without checking it, so
            /// null reaches the handler unchanged.
            /// </summary>
            public static Result ReturnWithRequestSnapshot(string requestSnapshot) 
                => new RequestSnapshotResult(requestSnapshot);

            public static Result ReturnWithRequestStoredSnapshot(StoredSnapshotInfo requestStoredSnapshot) 
                => new RequestStoredSnapshotResult(requestStoredSnapshot);

            public static Result ReturnWithPaid(StringValueRecord<int>[] paid) => new PaidResult(paid);

            public static Result ReturnWithRequestProfile(string requestProfile) => new RequestProfileResult(requestProfile);

            public static Result ReturnWithUiPassword(uint uiPassword) => new UiPasswordResult(uiPassword);

            public static Result ReturnWithLocPermissions(uint locPermissions) => new LocPermissionsResult(locPermissions);
            
            public static Result ReturnWithLocationName(string locationName) => new LocationNameResult(locationName);
            
            public static Result ReturnWithEventTypes(int[] eventTypes) => new EventTypesResult(eventTypes);

            /// <summary>
            /// Unit has a single value, so every restart outcome carries the same payload and the
            /// restart handler can rely only on the case itself.
            /// </summary>
            public static Result ReturnWithRestart(Unit restart) => new RestartResult(restart);
        }
    }
}
