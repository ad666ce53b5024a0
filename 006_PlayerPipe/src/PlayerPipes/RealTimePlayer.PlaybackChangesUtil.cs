/*
 * Turns a playback configuration into a single check result: a marked source string tagged with
 * stream type, the playable URI, and settings copied from the config. CheckChanges passes a
 * dynamic config, so the CheckChangesImpl overload is chosen at run time by the config's actual
 * type, and Take(1) keeps only the first result. Manual, pattern and webcam configs answer at
 * once. ONVIF configs answer later, from discovery, with a credentials request, an error, or a
 * resolved stream address.
 */
namespace Player.Pipe.PlayerPipes
{
	using System;
	using System.Linq;
	using System.Reactive;
	using System.Reactive.Linq;
	using System.Reactive.Subjects;
	using System.Threading;

	using DiscoveryManagerContract;
	using DiscoveryManagerProxy;
	using UtilsCommon;
	using UtilsDisposables;

	using Loggers;
	using Garlebex.NetworkUtilities;
	using CredentialsUtils = Garlebex.NetworkUtilities.CredentialsUtils;
	using Ixnotro.Core.Configs.PlayBack;
	using Ixnotro.Common.Utils;
	using Ixnotro.Common.Types;

	/// <summary>
	/// A config whose runtime type matches no CheckChangesImpl overload fails when CheckChanges
	/// binds the call, not through the observable.
	/// </summary>
	internal static class PlaybackChangesUtil
	{
		#region fields

		#endregion
		#region construction

		#endregion
		#region public methods

		#endregion

		#region private methods


		// =============== CheckChanges ================

		public static IObservable<CheckResult> CheckChanges(dynamic curr, string lastMarkedSource)
			=> ((IObservable<CheckResult>)CheckChangesImpl(curr, lastMarkedSource)).Take(1);

		/// <summary>
		/// MarkedUri carries the credentials merged into the address, while Uri keeps the plain
		/// StreamUri.
		/// </summary>
		private static IObservable<CheckResult> CheckChangesImpl(ManualPlaybackConfigModel curr, string lastMarkedSource)
		{
			LoggerEx.LogDebug("Config changed");

			var source_uri = CredentialsUtils.SetCredentialsToUri(curr.StreamUri, curr.Credential);

			// For an MJPEG stream of type T at address u this yields "[T(jpeg)]u"; other formats
			// give "[T]u".
			var resultMarkedUri = $"[{curr.StreamType}{(curr.StreamFormat == StreamFormates.MJPEG ? "(jpeg)" : string.Empty)}]{source_uri}";

			return Observable.Return<CheckResult>(new CheckResult(resultMarkedUri
					, curr.StreamUri
					, curr.ReducedResolution
					, curr.IsHardWare
					, curr.NoSignalTimeout));

		}
		
		private static IObservable<CheckResult> CheckChangesImpl(ManualPatternPlaybackConfigModel curr, string lastMarkedSource)
		{
			// Here the credential-bearing URI is used for both MarkedUri and Uri.
			var source_uri = PatternUriConstructor.GetUri(curr.PatternData, curr.Credential);

			var resultMarkedUri = $"[{curr.StreamType}{(curr.StreamFormat == StreamFormates.MJPEG ? "(jpeg)" : string.Empty)}]{source_uri}";


			return Observable.Return<CheckResult>(new CheckResult(resultMarkedUri
					, source_uri
					, curr.ReducedResolution
					, curr.IsHardWare
					, curr.NoSignalTimeout));

		}
		
		private static IObservable<CheckResult> CheckChangesImpl(WebCamPlaybackConfigModel curr, string lastMarkedSource)
		{
			

			var reqAuth = false;
			// The webcam tag holds only the device address and no credentials or stream type.
			var markedUri = $"[webcam {curr.Address}]";


			return Observable.Return<WebCheckResult>(new WebCheckResult(curr.SelectedResolution, markedUri
				, curr.Address
				, curr.ReducedResolution
				, reqAuth
				, curr.NoSignalTimeout));

		}

		private static IObservable<CheckResult> CheckChangesImpl(OnvifPlaybackConfigModel curr, string lastMarkedSource)
		{
			// The track owns the discovery factory and every subscription below, so one Dispose
			// tears down the whole ONVIF lookup.
			var ct = new CompositeTrack();
			var disco = ct.AddNew<DiscoveryFactory>(new DiscoveryFactory());
			var manager = disco.CreateOnvifManager(new OnvifCredentials { UserName = curr.Credential.UserName, Password=curr.Credential.Password });

			// The subject never completes, so the caller gets the first of three possible
			// outcomes: a credentials request, an error, or a resolved address. It replays them,
			// so an outcome that comes before the caller subscribes is not lost.
			var subj = new ReplaySubject<CheckResult>();
			// Only true requests pass, giving a result with empty URIs and RequestAuthorization
			// set.
			manager.ObserveCredentialsRequest.Where(i => i).Subscribe(i => 
				{
					var res = new CheckResult("", "", curr.ReducedResolution, curr.IsHardWare, curr.NoSignalTimeout, i);

					subj.OnNext(res);
				}, e => LoggerEx.Log(e), ct);

			// Blank messages are dropped; a real error gives empty URIs with RequestAuthorization
			// false, which sets it apart from a credentials request.
			manager.ObserveErrors.Where(i => !string.IsNullOrWhiteSpace(i)).Subscribe(i =>
			{
				var res = new CheckResult("", "", curr.ReducedResolution, curr.IsHardWare, curr.NoSignalTimeout) ;

				subj.OnNext(res);
			}, e => LoggerEx.Log(e), ct);


			// ToArray parses every string now, so a malformed URI throws before any observable is
			// returned; the captured SynchronizationContext is the caller's at call time.
			manager.ObserveStreamUri(curr.Uris.Select(it => new Uri(it, UriKind.RelativeOrAbsolute)).ToArray(), curr.ProfileToken
				, e => LoggerEx.Log(e))
				.Take(1)
				.ObserveOnSafe(SynchronizationContext.Current)
				.Subscribe(muri => 
				{
					// A null address emits nothing, leaving the credentials or error paths as the
					// only outcomes.
					if (muri != null)
					{
						var source_uri = CredentialsUtils.SetCredentialsToUri(muri.Uri, curr.Credential);
						var resultMarkedUri = $"[{curr.StreamType}{(curr.StreamFormat == StreamFormates.MJPEG ? "(jpeg)" : string.Empty)}]{source_uri}";

						var res = new CheckResult(resultMarkedUri
									, null
									, curr.ReducedResolution
									, curr.IsHardWare
									, curr.NoSignalTimeout);
						subj.OnNext(res);
					}

				}
				, e => LoggerEx.Log(e), ct);

			// Finally runs once the caller's subscription ends; with the Take(1) in CheckChanges
			// that is right after the first result.
			return subj.Finally(ct.Dispose);
		}



		/// <summary>
		/// Immutable; RequestAuthorization is false unless a caller passes true.
		/// </summary>
		public class CheckResult
		{
			public bool RequestAuthorization { get; }

			public int NoSignalTimeout { get;}

			public string MarkedUri { get; }

			public string Uri { get; }

			public Resolutions Resolution { get; }

			public bool IsHardware { get; }

			public CheckResult(string markedUri, string uri, Resolutions resolution, bool isHardware, int nosignaltimeout, bool reqAuth = false)
			{
				MarkedUri = markedUri;
				Uri = uri;
				Resolution = resolution;
				IsHardware = isHardware;
				RequestAuthorization = reqAuth;
				NoSignalTimeout = nosignaltimeout;
			}
		}

		/// <summary>
		/// Adds the webcam resolution the user picked to the common result fields.
		/// </summary>
		public class WebCheckResult : CheckResult
		{
			public ResolutionModel SelectedResolution { get; }

			public WebCheckResult(ResolutionModel selectedResolution, string markedUri, string uri
				, Resolutions resolution
				, bool isHardware, int nosignaltimeout, bool reqAuth = false) : base(markedUri, uri, resolution, isHardware, nosignaltimeout, reqAuth)
			{

				SelectedResolution = selectedResolution;
			}
		}

		#endregion
	}
}
