/*
 * Turns a ping response from the server into a flat array of command results. The body's result is
 * a list of entries, each with a numeric cmd and string params. The cmd is cast to ServersCommands
 * and looked up in a parser table built in the constructor, and that parser turns the params into
 * zero or more Result values. Invalid-nonce and access-denied codes become a single error result.
 * A missing body or any exception while parsing yields an empty array.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using Ixnotro.Communication.Core.Models;
using Ixnotro.Communication.Core.Results;
using Loggers;
using Newtonsoft.Json;
using UtilsCommon;
using UtilsDisposables;
using Response = Ixnotro.Communication.Core.Models.Response;


namespace Ixnotro.Communication.Core.Services
{
	public class ServerRequestsService
	{
		/// <summary>
		/// These values are cast from each entry's cmd. Every member has exactly one parser
		/// registered in the constructor.
		/// </summary>
		public enum ServersCommands
		{
			Snapshot = 10,
			Payment = 20,
			Logs = 30,
			EventSnapshot = 40,
			EventTypes = 50,
			UiPass = 90,
			RequestChannelProfile = 100,
			LogOut = 120,
			LocPermiss = 130,
			LocationName = 140,
			Restart = 200,
		}
		const int PingTimeoutSeconds = 5;
		/// <summary>
		/// Built once in the constructor and never changed afterwards. It holds 11 entries, one per
		/// ServersCommands member.
		/// </summary>
		readonly IReadOnlyDictionary<ServersCommands, IParametersParser> _parsers;



		void Match(
			Response error,
			string snapshot,
			Unit logs,
			Unit checkPayment,
			GetEventSnapshotRequest getEventSnapshot,
			Unit checkEventTypes,
			Unit setUiPassword,
			Unit setLocationPermissions,
			string SetLocationName,
			Unit logOut,
			Unit restart,
			string wrongReportsChannel
		)
		{
		}

		public ServerRequestsService()
		{
			_parsers = new Dictionary<ServersCommands, IParametersParser>()
			{
				{ServersCommands.Snapshot, new SnapshotParametersParser()},
				{ServersCommands.Payment, new PaymentParametersParser()},
				{ServersCommands.Logs, new LogsParametersParser()},
				{ServersCommands.EventSnapshot, new EventSnapshotsParser()},
				{ServersCommands.EventTypes, new EventTypesParser()},
				{ServersCommands.LogOut, new LogOutParser()},
				{ServersCommands.UiPass, new UiPasswordParser()},
				{ServersCommands.LocPermiss, new LocationPermissionsParser()},
				{ServersCommands.RequestChannelProfile, new RequestProfileParser()},
				{ServersCommands.LocationName, new LocationNameParser()},
				{ServersCommands.Restart, new RestartParser()}
			};
		}

		public Results.ServerRequestsService.Result[] ParseResponse(ResponseModel resp)
		{
			// A null response or a null raw body returns an empty array before any code is read.
			if (resp?.RowResponse == null)
			{
				return new Results.ServerRequestsService.Result[0];
			}
			
			// Both error codes return before the body is parsed, each as one error Result built
			// from the response cast to Response.
			if (resp.Response.Code == ResponseCodes.INVALID_NONCE)
			{
				return new[] {Results.ServerRequestsService.Result.ReturnWithError(resp.Response as Response)};
			}
			
			if (resp.Response.Code == ResponseCodes.ACCESS_DENIED)
			{
				return new[] {Results.ServerRequestsService.Result.ReturnWithError(resp.Response as Response)};
			}
			
			try
			{
				var obj = (ResponsePing)JsonConvert.DeserializeObject(resp.RowResponse, typeof(ResponsePing));
				// Entries are handled in order: look up the parser for cmd, parse its params, drop
				// lookups that give null, then flatten. For example, cmd 10 with params ["a","b"]
				// followed by cmd 30 yields two snapshot results and then one logs result. The
				// snapshot parser is an iterator, so its work runs during ToArray, still inside
				// the try.
				var ret = obj.result?.Select(it => _parsers.Get((ServersCommands) it.cmd)?.Parse(it.@params), e => { e.Log(); })
					   .Where(i => i != null)
					   .SelectMany(it => it)
					   .ToArray();

				// A null result list gives an empty array rather than null.
				return ret ?? new Results.ServerRequestsService.Result[0];
			}
			catch (Exception)
			{
				return new Results.ServerRequestsService.Result[0];
			}
		}

		#region Parameter Parsers...
		/// <summary>
		/// Yields one snapshot result per param, in order. Empty params yield none, and null params
		/// throw when enumerated.
		/// </summary>
		class SnapshotParametersParser : IParametersParser
		{
			public IEnumerable<Results.ServerRequestsService.Result> Parse(string[] param)
			{
				foreach (var guid in param)
				{
					("SnapshotParameters = " + guid).LogDebug1();
					yield return Results.ServerRequestsService.Result.ReturnWithSnapshot(guid);
				}
			}
		}



		/// <summary>
		/// Ignores its params and always returns a single logs result.
		/// </summary>
		class LogsParametersParser : IParametersParser
		{
			public IEnumerable<Results.ServerRequestsService.Result> Parse(string[] param)
			{
				"Logs Requested".Log();
				return new[] {Results.ServerRequestsService.Result.ReturnWithLogs(Unit.Default)};
			}
		}



		class PaymentParametersParser : IParametersParser
		{
			public IEnumerable<Results.ServerRequestsService.Result> Parse(string[] param)
			{
				return new[] {Results.ServerRequestsService.Result.ReturnWithCheckPayment(Unit.Default)};
			}
		}



		/// <summary>
		/// Reads channel id, index and time from params 0, 1 and 2, so fewer than three params
		/// throws.
		/// </summary>
		class EventSnapshotsParser : IParametersParser
		{
			public IEnumerable<Results.ServerRequestsService.Result> Parse(string[] param)
			{
				var ret = new GetEventSnapshotRequest(param[0], param[1], param[2]);
				("Stored event snapshot request:    " + ret.Index + "   " + ret.ChanId).Log();
				return new[] {Results.ServerRequestsService.Result.ReturnWithGetEventSnapshot(ret)};
			}
		}



		class LogOutParser : IParametersParser
		{
			public IEnumerable<Results.ServerRequestsService.Result> Parse(string[] param)
			{
				"LogOut parser".Log();
				return new[] {Results.ServerRequestsService.Result.ReturnWithLogOut(Unit.Default)};
			}
		}



		class EventTypesParser : IParametersParser
		{
			public IEnumerable<Results.ServerRequestsService.Result> Parse(string[] param)
			{
				"EventTypesParser".LogDebug1();
				return new[] {Results.ServerRequestsService.Result.ReturnWithCheckEventTypes(Unit.Default)};
			}
		}



		class UiPasswordParser : IParametersParser
		{
			public IEnumerable<Results.ServerRequestsService.Result> Parse(string[] param)
			{
				return new[] {Results.ServerRequestsService.Result.ReturnWithSetUiPassword(Unit.Default)};
			}
		}



		/// <summary>
		/// Uses the first param as the location name, so empty params throw.
		/// </summary>
		class LocationNameParser : IParametersParser
		{
			public IEnumerable<Results.ServerRequestsService.Result> Parse(string[] param)
			{
				"Location name command".LogDebug1();
				return new[] {Results.ServerRequestsService.Result.ReturnWithSetLocationName(param[0])};
			}
		}



		class RestartParser : IParametersParser
		{
			public IEnumerable<Results.ServerRequestsService.Result> Parse(string[] param)
			{
				"Restart requested!".Log();
				return new[] {Results.ServerRequestsService.Result.ReturnWithRestart(Unit.Default)};
			}
		}



		class LocationPermissionsParser : IParametersParser
		{
			public IEnumerable<Results.ServerRequestsService.Result> Parse(string[] param)
			{
				"Location permissions command".LogDebug1();
				return new[] {Results.ServerRequestsService.Result.ReturnWithSetLocationPermissions(Unit.Default)};
			}
		}



		/// <summary>
		/// Maps RequestChannelProfile to a wrong-reports-channel result carrying the first param,
		/// so at least one param is required.
		/// </summary>
		class RequestProfileParser : IParametersParser
		{
			public IEnumerable<Results.ServerRequestsService.Result> Parse(string[] param)
			{
				return new[] {Results.ServerRequestsService.Result.ReturnWithWrongReportsChannel(param[0])};
			}
		}

		/// <summary>
		/// Contract for turning one entry's params into results; a parser may return any number of
		/// results.
		/// </summary>
		interface IParametersParser
		{
			IEnumerable<Results.ServerRequestsService.Result> Parse(string[] param);
		}
		#endregion
	}
}
