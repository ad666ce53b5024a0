/*
 * Connects a player process to its channel service over IPC and builds the start-up record from
 * its command-line arguments. ServiceHost wraps one ChannelServiceIPCClient. Incoming service
 * messages are exposed as observables, most of them reduced to their first value. Outgoing calls
 * are forwarded one-to-one to the client's SendPP methods. Analytics and preset models flow
 * through two one-slot replay subjects that the client model is given and that
 * ReturnAnalyticsModel and ReturnPresetModel fill. StartInfoFactory.FromInput turns Base64
 * name=value arguments into a StartInfo, and StartInfo.ToString writes them out in that form.
 */
using System;
using System.IO;
using System.Linq;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using Ixnotro.Common.Models;
using Ixnotro.Common.Types;
using Ixnotro.Core.Interfaces;
using Ixnotro.Player.IPC;
using Loggers;
using UtilsCommon;
using UtilsDisposables;
using UtilsIPC;

namespace Player.Contracts
{
	public class ServiceHost : DisposableBase, IChannelStateHost, ISnapshotHost, ISettingsManagerHost
	{
		/// <summary>
		/// Owns the IPC client, so disposing this collection in Dispose(true) is what releases the
		/// client.
		/// </summary>
		private readonly CompositeTrack _disposables = new CompositeTrack();
		private readonly ChannelServiceIPCClient _serviceHost;
		/// <summary>
		/// Expression-bodied, so every read of this property and the similar ones below builds a
		/// new Select/ReplayShare chain over the client's stream. To share one pipeline, keep the
		/// returned observable rather than reading the property again.
		/// </summary>
		public IObservable<bool> ObserveShutDown => _serviceHost.ObservePPServerShutdown.Select(i => i.Value1, e => LoggerEx.Log(e)).ReplayShare();

		public IObservable<UiConfigIpc> ObserveUiConfig => _serviceHost.ObservePPSetUiConfig.Select(i => i.Value1, e => LoggerEx.Log(e)).ReplayShare();

		public IObservable<bool> ObserveReturnPresetModel => _serviceHost.ObservePPReturnPresetModel.Select(i => i.Value1).ReplayShare();

		public IObservable<bool> ObserveReturnAnalyticsModel => _serviceHost.ObservePPReturnAnalyticsModel.Select(i => i.Value1).ReplayShare();

		public IObservable<string> ObserveName => _serviceHost.ObservePPSetName.Select(i => i.Value1).ReplayShare();
		/// <summary>
		/// Built once in the constructor, so unlike the getters around it, every read returns the
		/// same observable.
		/// </summary>
		public IObservable<bool> ObserveReady { get; }
		public IObservable<bool> ObserveIsOnline => _serviceHost.ObservePPSetIsOnline.Select(i => i.Value1).ReplayShare();
		public IObservable<bool> ObserveConfigured => _serviceHost.ObservePPSetConfigured.Select(i => i.Value1).ReplayShare();
		public IObservable<uint> ObserveLocationPermission => _serviceHost.ObservePPSetLocationPermission.Select(i => i.Value1).ReplayShare();
		public IObservable<bool> ObserveHistogrammDisabled => _serviceHost.ObservePPSetHistogrammDisabled.Select(i => i.Value1).ReplayShare();
		public IObservable<EventTypeModels[]> ObsRecentTypes => _serviceHost.ObservePPObsRecentTypes.Select(i => i.Value1, e => LoggerEx.Log(e)).ReplayShare();
		public IObservable<bool> ObserveDeleteChannel => _serviceHost.ObservePPDeleteChannel.Select(i => i.Value1, e => LoggerEx.Log(e)).ReplayShare();
		public IObservable<bool> ObserveRequestAnalyticsModel => _serviceHost.ObservePPRequestAnalyticsModel.Select(i => i.Value1, e => LoggerEx.Log(e)).ReplayShare();
		public IObservable<ChannelSettingsModel> ObserveRequestChannelSettings => _serviceHost.ObservePPRequestChannelSettings.Select(i => i.Value1, e => LoggerEx.Log(e)).ReplayShare();
		/// <summary>
		/// Also writes a log line for each request before the stream is shared.
		/// </summary>
		public IObservable<bool> ObserveRequestPresetModel => _serviceHost.ObservePPRequestPresetModel.Select(i => i.Value1, e => LoggerEx.Log(e))
			.Do(_ => LoggerEx.Log("_serviceHost.ObservePPRequestPresetModel")).ReplayShare();
		public IObservable<bool> ObserveRequestSnapshot => _serviceHost.ObservePPRequestSnapshot.Select(i => i.Value1, e => LoggerEx.Log(e)).ReplayShare();
		public IObservable<bool> ObserveRequestTracMap => _serviceHost.ObservePPRequestTracMap.Select(i => i.Value1, e => LoggerEx.Log(e)).ReplayShare();
		public IObservable<bool> ObserveResetTrackMap => _serviceHost.ObservePPResetTrackMap.Select(i => i.Value1, e => LoggerEx.Log(e)).ReplayShare();
		public IObservable<bool> ObserveSetAnalyticsEnabled => _serviceHost.ObservePPSetAnalyticsEnabled.Select(i => i.Value1, e => LoggerEx.Log(e)).ReplayShare();
		public IObservable<int> ObserveSetPermission => _serviceHost.ObservePPSetPermission.Select(i => i.Value1, e => LoggerEx.Log(e)).ReplayShare();
		/// <summary>
		/// These three pass the IPC wrapper through whole instead of reducing it to Value1, so
		/// subscribers read its fields themselves.
		/// </summary>
		public IObservable<IPCValueWrapper<PlaybackConfigModelIpc, PlaybackConfigModelIpc>> ObserveSetPlaybackConfig => _serviceHost.ObservePPSetPlaybackConfig.ReplayShare();
		public IObservable<IPCValueWrapper<StorageConfigIpc>> ObserveSetStorageConfig => _serviceHost.ObservePPStorageConfig.ReplayShare();
		public IObservable<IPCValueWrapper<ChannelStorageConfigIpc>> ObserveSetChannelStorageConfig => _serviceHost.ObservePPChannelStorageConfig.ReplayShare();
		public IObservable<IPCValueWrapper<CoreRecordingConfigIpc>> ObserveSetCoreRecordingConfig => _serviceHost.ObservePPCoreRecordingConfig.ReplayShare();
		public IObservable<string> ObserveSetUserId => _serviceHost.ObservePPSetUserId.Select(i => i.Value1, e => LoggerEx.Log(e)).ReplayShare();
		public IObservable<bool> ObserveStop => _serviceHost.ObservePPStop.Select(i => i.Value1, e => LoggerEx.Log(e)).ReplayShare();
		public IObservable<VideoPipeContext> ObserveSetVideoContext => _serviceHost.ObservePPSetVideoContext.Select(i => i.Value1, e => LoggerEx.Log(e)).ReplayShare();
		public IObservable<bool> ObserveSetMainWindow => _serviceHost.ObservePPSetMainWindow.Select(i => i.Value1, e => LoggerEx.Log(e)).ReplayShare();
		public IObservable<bool> ObserveUseMetric => _serviceHost.ObservePPSetUseMetric.Select(i => i.Value1, e => LoggerEx.Log(e)).ReplayShare();

		/// <summary>
		/// A buffer size of 1 keeps only the latest model, so anything that subscribes later
		/// through the client model still receives the most recent value.
		/// </summary>
		private ISubject<AnalyticsModel> _subjAnalyticsModel = new ReplaySubject<AnalyticsModel>(1);
		private ISubject<AnalyticsInfoModel> _subjPresetModel = new ReplaySubject<AnalyticsInfoModel>(1);


		public ServiceHost(IScheduler syncCtx, string id)
		{
			// Both lambdas ignore their argument and always return these two subjects, so the
			// client serves whatever ReturnAnalyticsModel and ReturnPresetModel last pushed.
			var defaultHost = new ChannelServiceIPCClientModel(_ => _subjAnalyticsModel, _ => _subjPresetModel);
			defaultHost.RetPPReturnAnalyticsModel(true);
			// The model is built and configured before the client receives it; syncCtx and id are
			// passed to the client unchanged.
			_serviceHost = _disposables.AddNew(new ChannelServiceIPCClient(syncCtx, defaultHost, id));

			ObserveReady = _serviceHost.ObserveReady.ReplayShare();
		}



		/// <summary>
		/// Pushes into the subject the client model returns; for later subscribers the new value
		/// replaces the previous one.
		/// </summary>
		public void ReturnPresetModel(AnalyticsInfoModel model)
		{
			_subjPresetModel.OnNext(model);
		}

		/// <summary>
		/// Same path as ReturnPresetModel, but for the analytics subject.
		/// </summary>
		public void ReturnAnalyticsModel(AnalyticsModel model)
		{
			_subjAnalyticsModel.OnNext(model);
		}

		public void SetChannelState(VideoStateModel model)
		{
			_serviceHost.SendPPChannelState(model);
		}

		/// <summary>
		/// Sends a constant true; the message carries no other data.
		/// </summary>
		public void SetStarted()
		{
			_serviceHost.SendPPSetStarted(true);
		}

		public void SendSnapshot(SnapshotInfo inf)
		{
			_serviceHost.SendPPSetSnapshot(inf);
		}

		protected override void Dispose(bool disposing)
		{
			// When called from a finalizer nothing is released; only an explicit Dispose tears
			// down the IPC client.
			if (!disposing)
			{
				return;
			}

			_disposables.Dispose();
		}

		/// <summary>
		/// This method and the Send methods below forward their argument unchanged to the matching
		/// SendPP call on the IPC client, with no checks or buffering in this class.
		/// </summary>
		public void SendDropRequest(string obj)
		{
			_serviceHost.SendPPDropRequest(obj);
		}

		public void SendDoubleClickRequest(bool v)
		{
			_serviceHost.SendPPDoubleClickRequest(v);
		}

		public void SendRemoveRequest(bool v)
		{
			_serviceHost.SendPPRemoveRequest(v);
		}

		public void SendVideoArchiveRequest(Guid id)
		{
			_serviceHost.SendPPVideoArchiveRequest(id);
		}

		public void SendSetHeatmap(HeatMapModel obj)
		{
			_serviceHost.SendPPSetHeatmap(obj);
		}

		/// <summary>
		/// Like SetStarted and SendShutdownReady, this signals with a constant true instead of a
		/// caller value.
		/// </summary>
		public void SendRestart()
		{
			_serviceHost.SendPPRestart(true);
		}

		public void SendShutdownReady()
		{
			_serviceHost.SendPPShutdownReady(true);
		}

		public void SendSetAnalyticsReset(ResetModel resetModel)
		{
			_serviceHost.SendPPSetAnalyticsReset(resetModel);
		}

		public void SendSetHistogram(HistogramModelData[] obj)
		{
			_serviceHost.SendPPSetHistogram(obj);
		}

		public void SendSetEvents(EventModelsCollection obj)
		{
			_serviceHost.SendPPSetEvents(obj);
		}

		public void SendRecordingState(RecordingStatusModel it)
		{
			_serviceHost.SendPPRecordingState(it);
		}

		public void SendNewRecording(string it)
		{
			_serviceHost.SendPPNewRecording(it);
		}

		public void SendRecordingDone(string it)
		{
			_serviceHost.SendPPRecordingDone(it);
		}

		public void SendRequestInit(bool v)
		{
			_serviceHost.SendPPRequestInit(v);
		}

		public void SendSetTrackMap(SnapshotInfo snapshotInfo)
		{
			_serviceHost.SendPPSetTrackMap(snapshotInfo);
		}

		/// <summary>
		/// The ISettingsManagerHost members start here; each one maps to the SendPP method with the
		/// same suffix.
		/// </summary>
		public void SendInfoModel(ChannelInfoModel inf)
		{
			_serviceHost.SendPPInfoModel(inf);
		}

		public void ChangePlaybackModel(PlaybackConfigModelIpc pb)
		{
			_serviceHost.SendPPChangePlaybackModel(pb);
		}

		public void SendUserConfigured(bool b)
		{
			_serviceHost.SendPPUserConfigured(b);
		}

		public void SendSetAnalyticsModel(AnalyticsModel getAnalyticsModel)
		{
			_serviceHost.SendPPSetAnalyticsModel(getAnalyticsModel);
		}

		public void SendSetPresetModel(AnalyticsInfoModel model)
		{
			_serviceHost.SendPPSetPresetModel(model);
		}

		public void SendStorageModel(ChannelStorageModel conf)
		{
			_serviceHost.SendPPStorageModel(conf);
		}

		public void SendRecordModel(ChannelRecordingModel rec)
		{
			_serviceHost.SendPPRecordModel(rec);
		}

		/// <summary>
		/// Both URIs travel together in one message.
		/// </summary>
		public void SendHostAddress(Uri uri, Uri changedUri)
		{
			_serviceHost.SendPPHostAddress(uri, changedUri);
		}
	}

	public class StartInfoFactory
	{

		/// <summary>
		/// STAND_ALONE is 0 and GARLEBEX_SERVICE is 1. RealTime is an alias with the same value, so
		/// a check against either name matches the same instances.
		/// </summary>
		public enum StartInfoType
		{
			/// <summary>
			/// StartInfo's constructor always sets GARLEBEX_SERVICE, so this value is never produced
			/// here.
			/// </summary>
			STAND_ALONE,
			GARLEBEX_SERVICE,
			/// <summary>
			/// The live player of a channel is the one the service starts.
			/// </summary>
			RealTime = GARLEBEX_SERVICE
		}

		/// <summary>
		/// Key names used in the name=value arguments; ToString writes all of them and FromInput
		/// reads all but DummyName.
		/// </summary>
		public const string DummyName = "DUMMY";
		public const string IdName = "id";
		public const string UidName = "uid";
		public const string PidName = "pid";
		public const string AddrName = "addr";
		public const string ChannelDirName = "dir";

		public static StartInfo FromInput(string[] args)
		{

			// Each argument is Base64-decoded and split on '='; for example, the decoded text
			// id=cam1 gives key id and value cam1.
			var pairs = args.Select(it => ConverterEx.FromBase64(it).Split('='));
			// Because First and Last are used, text with more than one '=' keeps only the last
			// segment as the value (a=b=c gives a mapped to c), and text without '=' maps to
			// itself. A repeated key makes ToDictionary throw ArgumentException.
			var dict = pairs.ToDictionary(k => k.First(), k => k.Last());



			// A missing key leaves its out variable null rather than throwing.
			dict.TryGetValue(IdName, out string uid);
			dict.TryGetValue(ChannelDirName, out string dir);
			dict.TryGetValue(UidName, out string runtimeUid);
			dict.TryGetValue(PidName, out string pidRaw);

			// A missing pid becomes "0" and an unparsable one leaves pid at 0, so Pid is 0
			// whenever no valid number is given.
			int.TryParse(pidRaw ?? "0", out int pid);

			// The channel directory is dir joined with the id; for example, dir C:\ch and id cam1
			// give C:\ch\cam1 on Windows. Path.Combine throws ArgumentNullException if either key
			// was absent.
			return new StartInfo(uid, Path.Combine(dir, uid), pid, runtimeUid);
		}

	}

	public class StartInfo
	{

		public StartInfoFactory.StartInfoType InfoType { get; }

		public string Id { get; }

		public string RuntimeUid { get; }

		public int Pid { get; }

		public string ChannelDir { get; }

		/// <summary>
		/// The parameter order differs from the property order: uid is stored as RuntimeUid, and
		/// channelDir is stored as given, with no further combining.
		/// </summary>
		public StartInfo(string id, string channelDir, int pid, string uid)
		{
			RuntimeUid = uid;
			InfoType = StartInfoFactory.StartInfoType.GARLEBEX_SERVICE;
			Id = id;
			Pid = pid;
			ChannelDir = channelDir;
		}

		/// <summary>
		/// Writes one Base64 token per key, separated by spaces, starting with a DUMMY entry that
		/// FromInput never looks up. The dir entry carries ChannelDir as stored.
		/// </summary>
		public override string ToString() => ConverterEx.ToBase64($"{StartInfoFactory.DummyName}=DUMMY") + " " +
											  ConverterEx.ToBase64($"{StartInfoFactory.IdName}={Id}") + " " +
											  ConverterEx.ToBase64($"{StartInfoFactory.ChannelDirName}={ChannelDir}") + " " +
											  ConverterEx.ToBase64($"{StartInfoFactory.PidName}={Pid}") + " " +
											  ConverterEx.ToBase64($"{StartInfoFactory.UidName}={RuntimeUid}");

	}
}
