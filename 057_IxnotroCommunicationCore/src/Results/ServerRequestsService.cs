/*
 * Defines Result, a closed set of server request outcomes that each carry one payload. Callers
 * handle a Result through Match, which takes one handler per case and calls only the handler for
 * the instance's own case. Static factories build each case. Merge combines result streams and
 * drops SkipResult values, so subscribers never receive a skip. Adding a case needs a new
 * subclass, a new factory and a new Match parameter, and every override must be updated, because
 * all of them share one parameter list.
 */
using System;

using System.Linq;

using System.Net.Http;
using System.Reactive;
using System.Reactive.Linq;

using Newtonsoft.Json;
using Ixnotro.Communication.Core.Models;
using Ixnotro.Storage.Interfaces;
using Ixnotro.Common;
using Ixnotro.Common.Models;
using Ixnotro.Communication.Core.Messages.Cache;
using Loggers;
using UtilsCommon;
using UtilsDisposables;
using Response = Ixnotro.Communication.Core.Models.Response;

namespace Ixnotro.Communication.Core.Results
{
    public class ServerRequestsService
    {
        /// <summary>
        /// The payload is reachable only through Match, so callers must supply every handler even
        /// when they care about one case.
        /// </summary>
        public abstract class Result
        {
            public static IObservable<Result> Merge(params IObservable<Result>[] param)
            {
                // Observable.Merge interleaves items from all sources as they arrive, and the
                // Where removes SkipResult instances before they reach subscribers.
                return Observable.Merge(param).Where(it => !(it is SkipResult));
            }

            public static Result SkipReturn()
            {
                // Builds the one case that carries no payload and that Merge filters out.
                return new SkipResult();
            }

            public static Result ReturnWithError(Response error)
            {
                // Wraps a server Response describing the failure, which Match hands to the error
                // handler.
                return new ErrorResult(error);
            }

            public static Result ReturnWithSnapshot(string snapshot)
            {
                // The snapshot string is stored as given and later passed to the snapshot handler.
                return new SnapshotResult(snapshot);
            }

            public static Result ReturnWithLogs(Unit logs)
            {
                // Unit holds no data, so for this case the handler being chosen is the whole
                // signal.
                return new LogsResult(logs);
            }

            public static Result ReturnWithCheckPayment(Unit checkPayment)
            {
                // As with the other Unit cases, only the case identity reaches the checkPayment
                // handler.
                return new CheckPaymentResult(checkPayment);
            }

            public static Result ReturnWithGetEventSnapshot(GetEventSnapshotRequest getEventSnapshot)
            {
                // Carries the request object itself, which Match gives to the getEventSnapshot
                // handler.
                return new GetEventSnapshotResult(getEventSnapshot);
            }

            public static Result ReturnWithCheckEventTypes(Unit checkEventTypes)
            {
                // Wraps a Unit that selects the checkEventTypes handler.
                return new CheckEventTypesResult(checkEventTypes);
            }

            public static Result ReturnWithSetUiPassword(Unit setUiPassword)
            {
                // Wraps a Unit that selects the setUiPassword handler.
                return new SetUiPasswordResult(setUiPassword);
            }
            public static Result ReturnWithSetLocationPermissions(Unit setLocationPermissions)
            {
                // Wraps a Unit that selects the setLocationPermissions handler.
                return new SetLocationPermissionsResult(setLocationPermissions);
            }
            public static Result ReturnWithSetLocationName(string SetLocationName)
            {
                // The string given here reaches the SetLocationName handler.
                return new SetLocationNameResult(SetLocationName);
            }
            public static Result ReturnWithLogOut(Unit logOut)
            {
                // Wraps a Unit that selects the logOut handler.
                return new LogOutResult(logOut);
            }
            public static Result ReturnWithRestart(Unit restart)
            {
                // Wraps a Unit that selects the restart handler.
                return new RestartResult(restart);
            }
            public static Result ReturnWithWrongReportsChannel(string wrongReportsChannel)
            {
                // The string given here reaches the wrongReportsChannel handler.
                return new WrongReportsChannelResult(wrongReportsChannel);
            }

            /// <summary>
            /// Every override must declare these twelve handlers with the same types in the same
            /// order. Each case calls exactly one of them with its stored payload, except
            /// SkipResult, which calls none.
            /// </summary>
            public abstract T Match<T>(
                Func<Response, T> error,
                Func<string, T> snapshot,
                Func<Unit, T> logs,
                Func<Unit, T> checkPayment,
                Func<GetEventSnapshotRequest, T> getEventSnapshot,
                Func<Unit, T> checkEventTypes,
                Func<Unit, T> setUiPassword,
                Func<Unit, T> setLocationPermissions,
                Func<string, T> SetLocationName,
                Func<Unit, T> logOut,
                Func<Unit, T> restart,
                Func<string, T> wrongReportsChannel

            );

            /// <summary>
            /// The case that Merge filters out and no factory other than SkipReturn creates.
            /// </summary>
            public class SkipResult : Result
            {
                public override T Match<T>(Func<Response, T> error,
                    Func<string, T> snapshot, 
                    Func<Unit, T> logs, 
                    Func<Unit, T> checkPayment, 
                    Func<GetEventSnapshotRequest, T> getEventSnapshot, 
                    Func<Unit, T> checkEventTypes, 
                    Func<Unit, T> setUiPassword, 
                    Func<Unit, T> setLocationPermissions, 
                    Func<string, T> SetLocationName, 
                    Func<Unit, T> logOut, 
                    Func<Unit, T> restart, 
                    Func<string, T> wrongReportsChannel)
                {
                    // No handler runs, so matching a skip yields null for reference types and zero
                    // or false for value types instead of a handler result.
                    return default(T);
                }
            }

            public class ErrorResult : Result
            {
                /// <summary>
                /// The Response given to ReturnWithError, kept for the error handler.
                /// </summary>
                private readonly Response _error;

                public ErrorResult(Response error)
                {
                    _error = error;
                }

                public override T Match<T>(
                    Func<Response, T> error,
                    Func<string, T> snapshot,
                    Func<Unit, T> logs,
                    Func<Unit, T> checkPayment,
                    Func<GetEventSnapshotRequest, T> getEventSnapshot,
                    Func<Unit, T> checkEventTypes,
                    Func<Unit, T> setUiPassword,
                    Func<Unit, T> setLocationPermissions,
                    Func<string, T> SetLocationName,
                    Func<Unit, T> logOut,
                    Func<Unit, T> restart,
                    Func<string, T> wrongReportsChannel
                )
                {
                    // For example, Match<string> on an ErrorResult returns whatever error(_error)
                    // returns, and the other eleven handlers are ignored.
                    return error(_error);
                }
            }

            public class SnapshotResult : Result
            {
                /// <summary>
                /// The string given to ReturnWithSnapshot.
                /// </summary>
                private readonly string _snapshot;

                public SnapshotResult(string snapshot)
                {
                    _snapshot = snapshot;
                }

                public override T Match<T>(
                    Func<Response, T> error,
                    Func<string, T> snapshot,
                    Func<Unit, T> logs,
                    Func<Unit, T> checkPayment,
                    Func<GetEventSnapshotRequest, T> getEventSnapshot,
                    Func<Unit, T> checkEventTypes,
                    Func<Unit, T> setUiPassword,
                    Func<Unit, T> setLocationPermissions,
                    Func<string, T> SetLocationName,
                    Func<Unit, T> logOut,
                    Func<Unit, T> restart,
                    Func<string, T> wrongReportsChannel)
                {
                    // For SnapshotResult("abc"), Match returns snapshot("abc") and no other
                    // handler runs.
                    return snapshot(_snapshot);
                }
            }

            public class LogsResult : Result
            {
                /// <summary>
                /// Always Unit, and stored only to keep the same shape as the cases with data.
                /// </summary>
                private readonly Unit _logs;

                public LogsResult(Unit logs)
                {
                    _logs = logs;
                }

                public override T Match<T>(
                    Func<Response, T> error,
                    Func<string, T> snapshot,
                    Func<Unit, T> logs,
                    Func<Unit, T> checkPayment,
                    Func<GetEventSnapshotRequest, T> getEventSnapshot,
                    Func<Unit, T> checkEventTypes,
                    Func<Unit, T> setUiPassword,
                    Func<Unit, T> setLocationPermissions,
                    Func<string, T> SetLocationName,
                    Func<Unit, T> logOut,
                    Func<Unit, T> restart,
                    Func<string, T> wrongReportsChannel)
                {
                    // Only the logs handler runs.
                    return logs(_logs);
                }
            }

            public class CheckPaymentResult : Result
            {
                /// <summary>
                /// Holds the Unit payload for this case.
                /// </summary>
                private readonly Unit _checkPayment;

                public CheckPaymentResult(Unit checkPayment)
                {
                    _checkPayment = checkPayment;
                }

                public override T Match<T>(
                    Func<Response, T> error,
                    Func<string, T> snapshot,
                    Func<Unit, T> logs,
                    Func<Unit, T> checkPayment,
                    Func<GetEventSnapshotRequest, T> getEventSnapshot,
                    Func<Unit, T> checkEventTypes,
                    Func<Unit, T> setUiPassword,
                    Func<Unit, T> setLocationPermissions,
                    Func<string, T> SetLocationName,
                    Func<Unit, T> logOut,
                    Func<Unit, T> restart,
                    Func<string, T> wrongReportsChannel)
                {
                    // Only the checkPayment handler runs.
                    return checkPayment(_checkPayment);
                }
            }

            public class GetEventSnapshotResult : Result
            {
                /// <summary>
                /// The request passed to ReturnWithGetEventSnapshot.
                /// </summary>
                private readonly GetEventSnapshotRequest _getEventSnapshot;

                public GetEventSnapshotResult(GetEventSnapshotRequest getEventSnapshot)
                {
                    _getEventSnapshot = getEventSnapshot;
                }

                public override T Match<T>(
                    Func<Response, T> error,
                    Func<string, T> snapshot,
                    Func<Unit, T> logs,
                    Func<Unit, T> checkPayment,
                    Func<GetEventSnapshotRequest, T> getEventSnapshot,
                    Func<Unit, T> checkEventTypes,
                    Func<Unit, T> setUiPassword,
                    Func<Unit, T> setLocationPermissions,
                    Func<string, T> SetLocationName,
                    Func<Unit, T> logOut,
                    Func<Unit, T> restart,
                    Func<string, T> wrongReportsChannel
)
                {
                    // Hands the stored request to getEventSnapshot and ignores every other
                    // handler.
                    return getEventSnapshot(_getEventSnapshot);
                }
            }

            public class CheckEventTypesResult : Result
            {
                private readonly Unit _checkEventTypes;

                public CheckEventTypesResult(Unit checkEventTypes)
                {
                    _checkEventTypes = checkEventTypes;
                }

                public override T Match<T>(
                    Func<Response, T> error,
                    Func<string, T> snapshot,
                    Func<Unit, T> logs,
                    Func<Unit, T> checkPayment,
                    Func<GetEventSnapshotRequest, T> getEventSnapshot,
                    Func<Unit, T> checkEventTypes,
                    Func<Unit, T> setUiPassword,
                    Func<Unit, T> setLocationPermissions,
                    Func<string, T> SetLocationName,
                    Func<Unit, T> logOut,
                    Func<Unit, T> restart,
                    Func<string, T> wrongReportsChannel
)
                {
                    // Only the checkEventTypes handler runs.
                    return checkEventTypes(_checkEventTypes);
                }
            }

            public class SetUiPasswordResult : Result
            {
                private readonly Unit _setUiPassword;

                public SetUiPasswordResult(Unit setUiPassword)
                {
                    _setUiPassword = setUiPassword;
                }

                public override T Match<T>(
                    Func<Response, T> error,
                    Func<string, T> snapshot,
                    Func<Unit, T> logs,
                    Func<Unit, T> checkPayment,
                    Func<GetEventSnapshotRequest, T> getEventSnapshot,
                    Func<Unit, T> checkEventTypes,
                    Func<Unit, T> setUiPassword,
                    Func<Unit, T> setLocationPermissions,
                    Func<string, T> SetLocationName,
                    Func<Unit, T> logOut,
                    Func<Unit, T> restart,
                    Func<string, T> wrongReportsChannel)
                {
                    // Only the setUiPassword handler runs.
                    return setUiPassword(_setUiPassword);
                }
            }

            public class SetLocationPermissionsResult : Result
            {
                private readonly Unit _setLocationPermissions;
                public SetLocationPermissionsResult(Unit setLocationPermissions)
                {
                    _setLocationPermissions = setLocationPermissions;
                }
                public override T Match<T>(
                    Func<Response, T> error,
                    Func<string, T> snapshot,
                    Func<Unit, T> logs,
                    Func<Unit, T> checkPayment,
                    Func<GetEventSnapshotRequest, T> getEventSnapshot,
                    Func<Unit, T> checkEventTypes,
                    Func<Unit, T> setUiPassword,
                    Func<Unit, T> setLocationPermissions,
                    Func<string, T> SetLocationName,
                    Func<Unit, T> logOut,
                    Func<Unit, T> restart,
                    Func<string, T> wrongReportsChannel 
)
                {
                    // Only the setLocationPermissions handler runs.
                    return setLocationPermissions(_setLocationPermissions);
                }
            }
            public class SetLocationNameResult : Result
            {
                /// <summary>
                /// The string passed to ReturnWithSetLocationName.
                /// </summary>
                private readonly string _SetLocationName;
                public SetLocationNameResult(string SetLocationName)
                {
                    _SetLocationName = SetLocationName;
                }
                public override T Match<T>(
                    Func<Response, T> error,
                    Func<string, T> snapshot,
                    Func<Unit, T> logs,
                    Func<Unit, T> checkPayment,
                    Func<GetEventSnapshotRequest, T> getEventSnapshot,
                    Func<Unit, T> checkEventTypes,
                    Func<Unit, T> setUiPassword,
                    Func<Unit, T> setLocationPermissions,
                    Func<string, T> SetLocationName,
                    Func<Unit, T> logOut,
                    Func<Unit, T> restart,
                    Func<string, T> wrongReportsChannel 
)
                {
                    // Calls the handler parameter named SetLocationName, not a method, with the
                    // stored string.
                    return SetLocationName(_SetLocationName);
                }
            }

            public class LogOutResult : Result
            {
                private readonly Unit _logOut;
                public LogOutResult(Unit logOut)
                {
                    _logOut = logOut;
                }
                public override T Match<T>(
                    Func<Response, T> error,
                    Func<string, T> snapshot,
                    Func<Unit, T> logs,
                    Func<Unit, T> checkPayment,
                    Func<GetEventSnapshotRequest, T> getEventSnapshot,
                    Func<Unit, T> checkEventTypes,
                    Func<Unit, T> setUiPassword,
                    Func<Unit, T> setLocationPermissions,
                    Func<string, T> SetLocationName,
                    Func<Unit, T> logOut,
                    Func<Unit, T> restart,
                    Func<string, T> wrongReportsChannel)
                {
                    // Only the logOut handler runs.
                    return logOut(_logOut);
                }
            }

            public class RestartResult : Result
            {
                private readonly Unit _restart;
                public RestartResult(Unit restart)
                {
                    _restart = restart;
                }

                public override T Match<T>(
                    Func<Response, T> error,
                    Func<string, T> snapshot,
                    Func<Unit, T> logs,
                    Func<Unit, T> checkPayment,
                    Func<GetEventSnapshotRequest, T> getEventSnapshot,
                    Func<Unit, T> checkEventTypes,
                    Func<Unit, T> setUiPassword,
                    Func<Unit, T> setLocationPermissions,
                    Func<string, T> SetLocationName,
                    Func<Unit, T> logOut,
                    Func<Unit, T> restart,
                    Func<string, T> wrongReportsChannel)
                {
                    // Only the restart handler runs.
                    return restart(_restart);
                }
            }

            public class WrongReportsChannelResult : Result
            {
                /// <summary>
                /// The string passed to ReturnWithWrongReportsChannel.
                /// </summary>
                private readonly string _wrongReportsChannel;
                public WrongReportsChannelResult(string wrongReportsChannel)
                {
                    _wrongReportsChannel = wrongReportsChannel;
                }

                public override T Match<T>(
                    Func<Response, T> error,
                    Func<string, T> snapshot,
                    Func<Unit, T> logs,
                    Func<Unit, T> checkPayment,
                    Func<GetEventSnapshotRequest, T> getEventSnapshot,
                    Func<Unit, T> checkEventTypes,
                    Func<Unit, T> setUiPassword,
                    Func<Unit, T> setLocationPermissions,
                    Func<string, T> SetLocationName,
                    Func<Unit, T> logOut,
                    Func<Unit, T> restart,
                    Func<string, T> wrongReportsChannel)
                {
                    // This is the last handler in the list, and the only one called for this case.
                    return wrongReportsChannel(_wrongReportsChannel);
                }
            }
        }
    }
}
