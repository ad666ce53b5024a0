/*
 * Turns a ping response from the server into a flat list of command results. Each entry in the
 * body's result carries a numeric cmd and string params. The cmd is cast to ServersCommands, the
 * matching parser from the constructor's table turns the params into zero or more results, and all
 * results are concatenated in order. Invalid-nonce and access-denied codes short-circuit into a
 * single error result. A missing body or a parse failure gives an empty array.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using Ixnotro.Communication.Messages;
using Ixnotro.Communication.Models;
using Ixnotro.Communication.Results;
using Loggers;
using Newtonsoft.Json;
using UtilsCommon;
using UtilsDisposables;
using static Ixnotro.Communication.Services.ServerRequestsService.ServersCommands;
using Result = Ixnotro.Communication.Results.ServerRequestsService.Result;

namespace Ixnotro.Communication.Services
{
    public class ServerRequestsService
    {
        private const int PingTimeoutSeconds = 5;

        /// <summary>
        /// Command-to-parser table, fixed after construction. A command with no entry is skipped
        /// rather than failing the whole response.
        /// </summary>
        private readonly IReadOnlyDictionary<ServersCommands, IParametersParser> _parsers;

        //---------------------------------------------------------------------

        public enum ServersCommands
        {
            /// <summary>
            /// These values must match the numeric cmd codes in the response, since cmd is cast
            /// directly; for example, cmd 40 selects EventSnapshot.
            /// </summary>
            Snapshot = 10,
            Payment = 20,
            Logs = 30,
            EventSnapshot = 40,
            EventTypes = 50,
            UiPass = 90,
            RequestChannelProfile = 100
                
        }

        //---------------------------------------------------------------------

        private interface IParametersParser
        {
            /// <summary>
            /// Maps one command's params to results. Some parsers ignore params entirely: logs,
            /// payment, event types and UI password.
            /// </summary>
            IEnumerable<Result> Parse(string[] param);
        }

        //---------------------------------------------------------------------

        private class SnapshotParametersParser : IParametersParser
        {
            /// <summary>
            /// Yields one snapshot result per parameter, lazily: params ["a","b"] give two results
            /// and an empty array gives none. A null array throws only when ParseResponse
            /// materializes the results, and the catch there then returns an empty array.
            /// </summary>
            public IEnumerable<Result> Parse(string[] param)
            {
                foreach (var parameter in param)
                {
                    LoggerEx.Log("SnapshotParameters = " + parameter);
                    yield return Result.ReturnWithSnapshot(parameter);
                }
            }
        }
        
        //---------------------------------------------------------------------

        private class LogsParametersParser : IParametersParser
        {
            public IEnumerable<Result> Parse(string[] param)
            {
                LoggerEx.Log("Logs Requested");
                return new[] {Result.ReturnWithLogs(Unit.Default)};
            }
        }

        //---------------------------------------------------------------------

        private class PaymentParametersParser : IParametersParser
        {
            public IEnumerable<Result> Parse(string[] param)
            {
                return new[] {Result.ReturnWithCheckPayment(Unit.Default)};
            }
        }

        //---------------------------------------------------------------------

        private class EventSnapshotsParser : IParametersParser
        {
            public IEnumerable<Result> Parse(string[] param)
            {
                // Expects at least three params, read in order as channel id, index and time.
                // Fewer params throws IndexOutOfRangeException while the command is being mapped.
                var res = new GetEventSnapshotRequest(param[0], param[1], param[2]);
                LoggerEx.Log($"Stored event snapshot request:    {res.Index}   {res.ChanId}");
                return new[] {Result.ReturnWithGetEventSnapshot(res)};
            }
        }

        //---------------------------------------------------------------------

        private class EventTypesParser : IParametersParser
        {
            public IEnumerable<Result> Parse(string[] param)
            {
                LoggerEx.Log("EventTypesParser");
                return new[] {Result.ReturnWithCheckEventTypes(Unit.Default)};
            }
        }

        //---------------------------------------------------------------------

        private class UiPasswordParser : IParametersParser
        {
            public IEnumerable<Result> Parse(string[] param)
            {
                return new[] { Result.ReturnWithSetUiPassword(Unit.Default)};
            }
        }

        //---------------------------------------------------------------------

        private void Match(Response error, string snapshot, Unit logs, Unit checkPayment,
            GetEventSnapshotRequest getEventSnapshot,
            Unit checkEventTypes, Unit setUiPassword, string wrongReportsChannel)
        {
        }

        //---------------------------------------------------------------------

        private class RequestProfileParser : IParametersParser
        {
            public IEnumerable<Result> Parse(string[] param)
            {
                // Uses only the first param as the wrong-reports-channel value. An empty params
                // array throws IndexOutOfRangeException.
                return new[] {Result.ReturnWithWrongReportsChannel(param[0])};
            }
        }

        //---------------------------------------------------------------------

        public ServerRequestsService()
        {
            // One parser instance per command, reused on every call; the parsers hold no state.
            _parsers = new Dictionary<ServersCommands, IParametersParser> {
                [Snapshot] = new SnapshotParametersParser(),
                [Payment] = new PaymentParametersParser(),
                [Logs] = new LogsParametersParser(),
                [EventSnapshot] = new EventSnapshotsParser(),
                [EventTypes] = new EventTypesParser(),
                [UiPass] = new UiPasswordParser(),
                [RequestChannelProfile] = new RequestProfileParser()
            };
        }

        //---------------------------------------------------------------------

        public Ixnotro.Communication.Results.ServerRequestsService.Result[] ParseResponse(ResponseModel resp)
        {
            // A null response or a missing raw body yields an empty array before any code is
            // checked.
            if (resp?.RowResponse == null) return new Ixnotro.Communication.Results.ServerRequestsService.Result[0];

            // Both error codes return a single error result carrying the response cast with as,
            // which is null if the response is of another type.
            if (resp.Response.Code == ResponseCodes.INVALID_NONCE)
            {
                return new[]
                {
                    Ixnotro.Communication.Results.ServerRequestsService.Result.ReturnWithError(resp.Response as Response)
                };
            }

            if (resp.Response.Code == ResponseCodes.ACCESS_DENIED)
            {
                return new[]
                {
                    Ixnotro.Communication.Results.ServerRequestsService.Result.ReturnWithError(resp.Response as Response)
                };
            }

            try
            {
                // A deserialization failure, or any exception surfacing while results are
                // materialized, falls to the catch below and gives an empty array, discarding
                // commands already parsed.
                var t = (ResponsePing) JsonConvert.DeserializeObject(resp.RowResponse, typeof(ResponsePing));

                var commands =
                    t
                        .result?
                        .Select(it =>
                        {
                            // Get's result is null-checked, so a cmd with no parser gives null,
                            // and the Where below drops it.
                            return _parsers.Get((ServersCommands)it.cmd)?.Parse(it.@params);
                        }, e =>
                        {
                            LoggerEx.Log(e);
                        })
                        .Where(i => i != null)
                        .SelectMany(it => it);


                // A null result list in the body makes commands null, so an empty array is
                // returned.
                return commands?.ToArray() ?? new Ixnotro.Communication.Results.ServerRequestsService.Result[0];
            }
            catch (Exception)
            {
                return new Ixnotro.Communication.Results.ServerRequestsService.Result[0];
            }
        }
    }
}
