/*
 * Represents the outcome of server requests as Result cases, each holding one private payload that
 * can only be read through Match. The caller passes one handler per case, and Match calls only the
 * handler for the runtime case, so the caller chooses the return type T. Static factories build
 * each case and return it as the base Result. Merge combines several result streams and drops
 * SkipResult placeholders on the way. The outer class holds no state; it only scopes Result.
 */
using System;
using System.Reactive;
using System.Reactive.Linq;
using Ixnotro.Communication.Models;


namespace Ixnotro.Communication.Results
{
    public class ServerRequestsService
    {
        

        /// <summary>
        /// To add a case, add a handler parameter to Match and update every override. Any subclass
        /// whose override no longer matches the abstract signature fails to compile.
        /// </summary>
        public abstract class Result
        {
            /// <summary>
            /// Example: Match(e =&gt; 0, s =&gt; s.Length, ...) on ReturnWithSnapshot("abc")
            /// returns 3, and no other handler is called.
            /// </summary>
            public abstract T Match<T>(Func<Response, T> error,
                Func<string, T> snapshot,
                Func<Unit, T> logs,
                Func<Unit, T> checkPayment,
                Func<GetEventSnapshotRequest, T> getEventSnapshot,
                Func<Unit, T> checkEventTypes,
                Func<Unit, T> setUiPassword,
                Func<string, T> wrongReportsChannel);

            public static IObservable<Result> Merge(params IObservable<Result>[] param)
            {
                // Observable.Merge forwards items from all sources as they arrive and completes
                // once every source completes; an error from any source ends the merged stream.
                // The type test then removes SkipResult and any subclass of it. Example: merging a
                // stream of SkipReturn() with a stream of ReturnWithSnapshot("a") emits only the
                // snapshot result.
                return Observable.Merge(param).Where(it => !(it is SkipResult));
            }

            /// <summary>
            /// Placeholder case with no payload. Merge filters it out by type.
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
                    Func<string, T> wrongReportsChannel)
                {
                    // Calls no handler and yields default(T): null for reference types, and 0 or
                    // false for numbers and bools. Code that matches a SkipResult directly must
                    // accept that value.
                    return default(T);
                }
            }

            /// <summary>
            /// Each call allocates a new SkipResult. Merge recognises skips by type, not by
            /// reference, so instances need not be shared.
            /// </summary>
            public static Result SkipReturn()
            {
                return new SkipResult();
            }
            /// <summary>
            /// Carries a Response, which Match forwards to the error handler.
            /// </summary>
            public class ErrorResult : Result
            {
                private readonly Response _error;

                public ErrorResult(Response error)
                {
                    // The Response is stored as given. Null is not rejected and would reach the
                    // error handler as null.
                    _error = error;
                }


                public override T Match<T>(Func<Response, T> error,
                    Func<string, T> snapshot,
                    Func<Unit, T> logs,
                    Func<Unit, T> checkPayment,
                    Func<GetEventSnapshotRequest, T> getEventSnapshot,
                    Func<Unit, T> checkEventTypes,
                    Func<Unit, T> setUiPassword,
                    Func<string, T> wrongReportsChannel)
                {
                    return error(_error);
                }
            }

            /// <summary>
            /// Like the other factories, this one returns the base Result type, so callers cannot
            /// reach the case's field and must go through Match.
            /// </summary>
            public static Result ReturnWithError(Response error)
            {
                return new ErrorResult(error);
            }

            /// <summary>
            /// Its string payload goes to the snapshot handler.
            /// </summary>
            public class SnapshotResult : Result
            {
                private readonly string _snapshot;

                public SnapshotResult(string snapshot)
                {
                    _snapshot = snapshot;
                }

                public override T Match<T>(Func<Response, T> error,
                    Func<string, T> snapshot,
                    Func<Unit, T> logs,
                    Func<Unit, T> checkPayment,
                    Func<GetEventSnapshotRequest, T> getEventSnapshot,
                    Func<Unit, T> checkEventTypes,
                    Func<Unit, T> setUiPassword,
                    Func<string, T> wrongReportsChannel)
                {
                    return snapshot(_snapshot);
                }
            }

            public static Result ReturnWithSnapshot(string snapshot)
            {
                return new SnapshotResult(snapshot);
            }

            /// <summary>
            /// Unit has a single value, so this case carries no data beyond being the logs case.
            /// The logs handler receives that Unit.
            /// </summary>
            public class LogsResult : Result
            {
                private readonly Unit _logs;

                public LogsResult(Unit logs)
                {
                    _logs = logs;
                }

                public override T Match<T>(Func<Response, T> error,
                    Func<string, T> snapshot,
                    Func<Unit, T> logs,
                    Func<Unit, T> checkPayment,
                    Func<GetEventSnapshotRequest, T> getEventSnapshot,
                    Func<Unit, T> checkEventTypes,
                    Func<Unit, T> setUiPassword,
                    Func<string, T> wrongReportsChannel)
                {
                    return logs(_logs);
                }
            }

            /// <summary>
            /// Whatever is passed, the stored value equals Unit.Default, because Unit has no other
            /// value.
            /// </summary>
            public static Result ReturnWithLogs(Unit logs)
            {
                return new LogsResult(logs);
            }

            /// <summary>
            /// Like the logs case, only which handler runs carries meaning; here it is
            /// checkPayment.
            /// </summary>
            public class CheckPaymentResult : Result
            {
                private readonly Unit _checkPayment;

                public CheckPaymentResult(Unit checkPayment)
                {
                    _checkPayment = checkPayment;
                }

                public override T Match<T>(Func<Response, T> error,
                    Func<string, T> snapshot,
                    Func<Unit, T> logs,
                    Func<Unit, T> checkPayment,
                    Func<GetEventSnapshotRequest, T> getEventSnapshot,
                    Func<Unit, T> checkEventTypes,
                    Func<Unit, T> setUiPassword,
                    Func<string, T> wrongReportsChannel)
                {
                    return checkPayment(_checkPayment);
                }
            }
            public static Result ReturnWithCheckPayment(Unit checkPayment)
            {
                return new CheckPaymentResult(checkPayment);
            }

            /// <summary>
            /// The only case whose payload is a request object. getEventSnapshot receives the same
            /// GetEventSnapshotRequest reference that was stored.
            /// </summary>
            public class GetEventSnapshotResult : Result
            {
                private readonly GetEventSnapshotRequest _getEventSnapshot;

                public GetEventSnapshotResult(GetEventSnapshotRequest getEventSnapshot)
                {
                    _getEventSnapshot = getEventSnapshot;
                }

                public override T Match<T>(Func<Response, T> error,
                    Func<string, T> snapshot,
                    Func<Unit, T> logs,
                    Func<Unit, T> checkPayment,
                    Func<GetEventSnapshotRequest, T> getEventSnapshot,
                    Func<Unit, T> checkEventTypes,
                    Func<Unit, T> setUiPassword,
                    Func<string, T> wrongReportsChannel)
                {
                    return getEventSnapshot(_getEventSnapshot);
                }
            }

            public static Result ReturnWithGetEventSnapshot(GetEventSnapshotRequest getEventSnapshot)
            {
                return new GetEventSnapshotResult(getEventSnapshot);
            }

            /// <summary>
            /// Another Unit-only case, routed to checkEventTypes.
            /// </summary>
            public class CheckEventTypesResult : Result
            {
                private readonly Unit _checkEventTypes;

                public CheckEventTypesResult(Unit checkEventTypes)
                {
                    _checkEventTypes = checkEventTypes;
                }

                public override T Match<T>(Func<Response, T> error,
                    Func<string, T> snapshot,
                    Func<Unit, T> logs,
                    Func<Unit, T> checkPayment,
                    Func<GetEventSnapshotRequest, T> getEventSnapshot,
                    Func<Unit, T> checkEventTypes,
                    Func<Unit, T> setUiPassword,
                    Func<string, T> wrongReportsChannel)
                {
                    return checkEventTypes(_checkEventTypes);
                }
            }

            public static Result ReturnWithCheckEventTypes(Unit checkEventTypes)
            {
                return new CheckEventTypesResult(checkEventTypes);
            }
            /// <summary>
            /// Another Unit-only case, routed to setUiPassword.
            /// </summary>
            public class SetUiPasswordResult : Result
            {
                private readonly Unit _setUiPassword;

                public SetUiPasswordResult(Unit setUiPassword)
                {
                    _setUiPassword = setUiPassword;
                }

                public override T Match<T>(Func<Response, T> error,
                    Func<string, T> snapshot,
                    Func<Unit, T> logs,
                    Func<Unit, T> checkPayment,
                    Func<GetEventSnapshotRequest, T> getEventSnapshot,
                    Func<Unit, T> checkEventTypes,
                    Func<Unit, T> setUiPassword,
                    Func<string, T> wrongReportsChannel)
                {
                    return setUiPassword(_setUiPassword);
                }
            }

            public static Result ReturnWithSetUiPassword(Unit setUiPassword)
            {
                return new SetUiPasswordResult(setUiPassword);
            }

            /// <summary>
            /// Carries a string just as SnapshotResult does, but Match routes it to the
            /// wrongReportsChannel handler. The two string cases are told apart only by type, never
            /// by content.
            /// </summary>
            public class WrongReportsChannelResult : Result
            {
                private readonly string _wrongReportsChannel;

                public WrongReportsChannelResult(string wrongReportsChannel)
                {
                    _wrongReportsChannel = wrongReportsChannel;
                }

                public override T Match<T>(Func<Response, T> error,
                    Func<string, T> snapshot,
                    Func<Unit, T> logs,
                    Func<Unit, T> checkPayment,
                    Func<GetEventSnapshotRequest, T> getEventSnapshot,
                    Func<Unit, T> checkEventTypes,
                    Func<Unit, T> setUiPassword,
                    Func<string, T> wrongReportsChannel)
                {
                    return wrongReportsChannel(_wrongReportsChannel);
                }
            }

            public static Result ReturnWithWrongReportsChannel(string wrongReportsChannel)
            {
                return new WrongReportsChannelResult(wrongReportsChannel);
            }
        }
    }
}
