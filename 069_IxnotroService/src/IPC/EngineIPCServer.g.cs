#nullable enable
using System;
using System.Linq;
using System.Reactive.Linq;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Subjects;
using Ixnotro.Common;
using UtilsCommon;
using UtilsDisposables;
using System.Reactive.Concurrency;
using UtilsIPC;
using Ixnotro.Core.Interfaces;
using Ixnotro.Common.Types;
using Ixnotro.Common.Models;
using Ixnotro.Service.Contract;
using Loggers;
using static Loggers.LoggerEx;
using static Loggers.Logger;

namespace Ixnotro.Service.IPC
{
	public class EngineIPCServer : DisposableBase
	{
		private readonly IScheduler _ctx;
		readonly CompositeTrack _disposables = new CompositeTrack();
		private readonly SerialTrack _sendCollectionChangedDisposable;
		private readonly PipeWrapper<SendMemoryPipe<IPCValueWrapper<ChannelUiInf[]>>> _sendCollectionChanged;
		private readonly SerialTrack _sendInitialisedDisposable;
		private readonly PipeWrapper<SendMemoryPipe<IPCValueWrapper<bool>>> _sendInitialised;
		private readonly SerialTrack _sendIsOnlineDisposable;
		private readonly PipeWrapper<SendMemoryPipe<IPCValueWrapper<bool>>> _sendIsOnline;
		private readonly SerialTrack _sendWebCamerasDisposable;
		private readonly PipeWrapper<SendMemoryPipe<IPCValueWrapper<string[]>>> _sendWebCameras;
		private readonly SerialTrack _sendGlobalConfigDisposable;
		private readonly PipeWrapper<SendMemoryPipe<IPCValueWrapper<GlobalConfigIpc>>> _sendGlobalConfig;
		private readonly SerialTrack _sendRequestUiConfigDisposable;
		private readonly PipeWrapper<SendMemoryPipe<IPCValueWrapper<bool>>> _sendRequestUiConfig;
		private readonly PipeWrapper<ReceiveMemoryPipe<IPCValueWrapper<bool>>> _receiveGetGlobalConfig;
		private PipeWrapper<SendMemoryPipe<IPCValueWrapper<GlobalConfigIpc>>> GetGlobalConfig_peplyPipe;
		private readonly PipeWrapper<ReceiveMemoryPipe<IPCValueWrapper<UiConfigIpc>>> _receiveUiConfig;
		private readonly PipeWrapper<ReceiveMemoryPipe<IPCValueWrapper<GlobalConfigIpc>>> _receiveSetGlobalConfig;
		private readonly PipeWrapper<ReceiveMemoryPipe<IPCValueWrapper<String, String>>> _receiveSetGlobalStoragesPath;
		private readonly PipeWrapper<ReceiveMemoryPipe<IPCValueWrapper<bool>>> _receiveRequestInitialize;
		private readonly PipeWrapper<ReceiveMemoryPipe<IPCValueWrapper<string, Credentials>>> _receiveChannelCredentials;
		private readonly PipeWrapper<ReceiveMemoryPipe<IPCValueWrapper<string, bool>>> _receiveDeleteVideoChannel;
		private readonly PipeWrapper<ReceiveMemoryPipe<IPCValueWrapper<bool>>> _receivePingUi;
		private readonly PipeWrapper<ReceiveMemoryPipe<IPCValueWrapper<EventTypeModels[]>>> _receiveRecentEventsTypes;
		private readonly PipeWrapper<ReceiveMemoryPipe<IPCValueWrapper<CoreChannelConfigModelIpc>>> _receiveCreateNewChannel;
		private String _id;
		public IObservable<IPCValueWrapper<bool>> ObserveGetGlobalConfig { get; }
		public IObservable<IPCValueWrapper<UiConfigIpc>> ObserveUiConfig { get; }
		public IObservable<IPCValueWrapper<GlobalConfigIpc>> ObserveSetGlobalConfig { get; }
		public IObservable<IPCValueWrapper<String, String>> ObserveSetGlobalStoragesPath { get; }
		public IObservable<IPCValueWrapper<bool>> ObserveRequestInitialize { get; }
		public IObservable<IPCValueWrapper<string, Credentials>> ObserveChannelCredentials { get; }
		public IObservable<IPCValueWrapper<string, bool>> ObserveDeleteVideoChannel { get; }
		public IObservable<IPCValueWrapper<bool>> ObservePingUi { get; }
		public IObservable<IPCValueWrapper<EventTypeModels[]>> ObserveRecentEventsTypes { get; }
		public IObservable<IPCValueWrapper<CoreChannelConfigModelIpc>> ObserveCreateNewChannel { get; }
		public IObservable<bool> ObserveReady { get; }

		public EngineIPCServer(IScheduler ctx, EngineIPCServerModel retModel, string id = "")
		{
			_id = id;
			_ctx = ctx;

			_sendCollectionChangedDisposable = _disposables.AddNew(new SerialTrack());
			_sendCollectionChanged = _disposables.AddNew(new PipeWrapper<SendMemoryPipe<IPCValueWrapper<ChannelUiInf[]>>>(ctx,() => new SendMemoryPipe<IPCValueWrapper<ChannelUiInf[]>>("CollectionChanged"+id, 2097152, false)));
			_sendInitialisedDisposable = _disposables.AddNew(new SerialTrack());
			_sendInitialised = _disposables.AddNew(new PipeWrapper<SendMemoryPipe<IPCValueWrapper<bool>>>(ctx,() => new SendMemoryPipe<IPCValueWrapper<bool>>("Initialised"+id, 1024, false)));
			_sendIsOnlineDisposable = _disposables.AddNew(new SerialTrack());
			_sendIsOnline = _disposables.AddNew(new PipeWrapper<SendMemoryPipe<IPCValueWrapper<bool>>>(ctx,() => new SendMemoryPipe<IPCValueWrapper<bool>>("IsOnline"+id, 1024, false)));
			_sendWebCamerasDisposable = _disposables.AddNew(new SerialTrack());
			_sendWebCameras = _disposables.AddNew(new PipeWrapper<SendMemoryPipe<IPCValueWrapper<string[]>>>(ctx,() => new SendMemoryPipe<IPCValueWrapper<string[]>>("WebCameras"+id, 1048576, false)));
			_sendGlobalConfigDisposable = _disposables.AddNew(new SerialTrack());
			_sendGlobalConfig = _disposables.AddNew(new PipeWrapper<SendMemoryPipe<IPCValueWrapper<GlobalConfigIpc>>>(ctx,() => new SendMemoryPipe<IPCValueWrapper<GlobalConfigIpc>>("GlobalConfig"+id, 1048576, false)));
			_sendRequestUiConfigDisposable = _disposables.AddNew(new SerialTrack());
			_sendRequestUiConfig = _disposables.AddNew(new PipeWrapper<SendMemoryPipe<IPCValueWrapper<bool>>>(ctx,() => new SendMemoryPipe<IPCValueWrapper<bool>>("RequestUiConfig"+id, 1024, false)));

			_receiveGetGlobalConfig = _disposables.AddNew(new PipeWrapper<ReceiveMemoryPipe<IPCValueWrapper<bool>>>(ctx,() => new ReceiveMemoryPipe<IPCValueWrapper<bool>>("GetGlobalConfig"+id, 1048576, false, true)));
			GetGlobalConfig_peplyPipe = _disposables.AddNew(new PipeWrapper<SendMemoryPipe<IPCValueWrapper<GlobalConfigIpc>>>(ctx,() => new SendMemoryPipe<IPCValueWrapper<GlobalConfigIpc>>("GetGlobalConfig_"+id+"_ReplayPipe", 1048576, false)));
			_receiveUiConfig = _disposables.AddNew(new PipeWrapper<ReceiveMemoryPipe<IPCValueWrapper<UiConfigIpc>>>(ctx,() => new ReceiveMemoryPipe<IPCValueWrapper<UiConfigIpc>>("UiConfig"+id, 1048576, false, true)));
			_receiveSetGlobalConfig = _disposables.AddNew(new PipeWrapper<ReceiveMemoryPipe<IPCValueWrapper<GlobalConfigIpc>>>(ctx,() => new ReceiveMemoryPipe<IPCValueWrapper<GlobalConfigIpc>>("SetGlobalConfig"+id, 1048576, false, true)));
			_receiveSetGlobalStoragesPath = _disposables.AddNew(new PipeWrapper<ReceiveMemoryPipe<IPCValueWrapper<String, String>>>(ctx,() => new ReceiveMemoryPipe<IPCValueWrapper<String, String>>("SetGlobalStoragesPath"+id, 1048576, false, true)));
			_receiveRequestInitialize = _disposables.AddNew(new PipeWrapper<ReceiveMemoryPipe<IPCValueWrapper<bool>>>(ctx,() => new ReceiveMemoryPipe<IPCValueWrapper<bool>>("RequestInitialize"+id, 1024, false, true)));
			_receiveChannelCredentials = _disposables.AddNew(new PipeWrapper<ReceiveMemoryPipe<IPCValueWrapper<string, Credentials>>>(ctx,() => new ReceiveMemoryPipe<IPCValueWrapper<string, Credentials>>("ChannelCredentials"+id, 10240, false, true)));
			_receiveDeleteVideoChannel = _disposables.AddNew(new PipeWrapper<ReceiveMemoryPipe<IPCValueWrapper<string, bool>>>(ctx,() => new ReceiveMemoryPipe<IPCValueWrapper<string, bool>>("DeleteVideoChannel"+id, 10240, false, true)));
			_receivePingUi = _disposables.AddNew(new PipeWrapper<ReceiveMemoryPipe<IPCValueWrapper<bool>>>(ctx,() => new ReceiveMemoryPipe<IPCValueWrapper<bool>>("PingUi"+id, 1024, false, true)));
			_receiveRecentEventsTypes = _disposables.AddNew(new PipeWrapper<ReceiveMemoryPipe<IPCValueWrapper<EventTypeModels[]>>>(ctx,() => new ReceiveMemoryPipe<IPCValueWrapper<EventTypeModels[]>>("RecentEventsTypes"+id, 1048576, false, true)));
			_receiveCreateNewChannel = _disposables.AddNew(new PipeWrapper<ReceiveMemoryPipe<IPCValueWrapper<CoreChannelConfigModelIpc>>>(ctx,() => new ReceiveMemoryPipe<IPCValueWrapper<CoreChannelConfigModelIpc>>("CreateNewChannel"+id, 1048576, false, true)));

			ObserveUiConfig = _receiveUiConfig.ObservePipe.Select(i => i.ObserveValue, (Exception e)=> {Log(e);}).Switch();
			ObserveSetGlobalConfig = _receiveSetGlobalConfig.ObservePipe.Select(i => i.ObserveValue, (Exception e)=> {Log(e);}).Switch();
			ObserveSetGlobalStoragesPath = _receiveSetGlobalStoragesPath.ObservePipe.Select(i => i.ObserveValue, (Exception e)=> {Log(e);}).Switch();
			ObserveRequestInitialize = _receiveRequestInitialize.ObservePipe.Select(i => i.ObserveValue, (Exception e)=> {Log(e);}).Switch();
			ObserveChannelCredentials = _receiveChannelCredentials.ObservePipe.Select(i => i.ObserveValue, (Exception e)=> {Log(e);}).Switch();
			ObserveDeleteVideoChannel = _receiveDeleteVideoChannel.ObservePipe.Select(i => i.ObserveValue, (Exception e)=> {Log(e);}).Switch();
			ObservePingUi = _receivePingUi.ObservePipe.Select(i => i.ObserveValue, (Exception e)=> {Log(e);}).Switch();
			ObserveRecentEventsTypes = _receiveRecentEventsTypes.ObservePipe.Select(i => i.ObserveValue, (Exception e)=> {Log(e);}).Switch();
			ObserveCreateNewChannel = _receiveCreateNewChannel.ObservePipe.Select(i => i.ObserveValue, (Exception e)=> {Log(e);}).Switch();

			var getGlobalConfigDisposable = _disposables.AddNew(new SerialTrack());
			var subjGetGlobalConfigRepl = new Subject<IPCValueWrapper<bool>>();
			ObserveGetGlobalConfig = subjGetGlobalConfigRepl;
			_receiveGetGlobalConfig.ObservePipe
                    .Select(i => i.ObserveValue, (Exception e)=> {Log(e);})
                    .Switch()
                    .Select(i =>
					{
							subjGetGlobalConfigRepl.OnNext(i);
							return new {Value1 = i.Value1};
                        }, (Exception e)=> {Log(e);})
					.Select(i => retModel.RetGetGlobalConfig(i.Value1))
			.Concat()
			.Subscribe(it => GetGlobalConfig_peplyPipe.Pipe.Send(new IPCValueWrapper<GlobalConfigIpc>(it, "")), (Exception e)=> {Log(e);}, _disposables);

			ObserveReady = new[]
			{
				_receiveGetGlobalConfig.ObserveReady,
				_receiveUiConfig.ObserveReady,
				_receiveSetGlobalConfig.ObserveReady,
				_receiveSetGlobalStoragesPath.ObserveReady,
				_receiveRequestInitialize.ObserveReady,
				_receiveChannelCredentials.ObserveReady,
				_receiveDeleteVideoChannel.ObserveReady,
				_receivePingUi.ObserveReady,
				_receiveRecentEventsTypes.ObserveReady,
				_receiveCreateNewChannel.ObserveReady,
				_sendCollectionChanged.ObserveReady,
				_sendInitialised.ObserveReady,
				_sendIsOnline.ObserveReady,
				_sendWebCameras.ObserveReady,
				_sendGlobalConfig.ObserveReady,
				_sendRequestUiConfig.ObserveReady,
			}.CombineLatest().Select(_ => true);
		}

		public void SendCollectionChanged(ChannelUiInf[] value1)
		{
			_sendCollectionChangedDisposable.Disposable = null;
			_sendCollectionChangedDisposable.Disposable = _sendCollectionChanged.ObservePipe
				.Take(1)
				.FinallySafe(()=> _sendCollectionChangedDisposable.Disposable = null, (Exception e)=> {Log(e);})
				.Subscribe(it => it.Send(new IPCValueWrapper<ChannelUiInf[]>(value1, "")), (Exception e)=> {Log(e);});
		}

		public void SendInitialised(bool value1)
		{
			_sendInitialisedDisposable.Disposable = null;
			_sendInitialisedDisposable.Disposable = _sendInitialised.ObservePipe
				.Take(1)
				.FinallySafe(()=> _sendInitialisedDisposable.Disposable = null, (Exception e)=> {Log(e);})
				.Subscribe(it => it.Send(new IPCValueWrapper<bool>(value1, "")), (Exception e)=> {Log(e);});
		}

		public void SendIsOnline(bool value1)
		{
			_sendIsOnlineDisposable.Disposable = null;
			_sendIsOnlineDisposable.Disposable = _sendIsOnline.ObservePipe
				.Take(1)
				.FinallySafe(()=> _sendIsOnlineDisposable.Disposable = null, (Exception e)=> {Log(e);})
				.Subscribe(it => it.Send(new IPCValueWrapper<bool>(value1, "")), (Exception e)=> {Log(e);});
		}

		public void SendWebCameras(String[] value1)
		{
			_sendWebCamerasDisposable.Disposable = null;
			_sendWebCamerasDisposable.Disposable = _sendWebCameras.ObservePipe
				.Take(1)
				.FinallySafe(()=> _sendWebCamerasDisposable.Disposable = null, (Exception e)=> {Log(e);})
				.Subscribe(it => it.Send(new IPCValueWrapper<string[]>(value1, "")), (Exception e)=> {Log(e);});
		}

		public void SendGlobalConfig(GlobalConfigIpc value1)
		{
			_sendGlobalConfigDisposable.Disposable = null;
			_sendGlobalConfigDisposable.Disposable = _sendGlobalConfig.ObservePipe
				.Take(1)
				.FinallySafe(()=> _sendGlobalConfigDisposable.Disposable = null, (Exception e)=> {Log(e);})
				.Subscribe(it => it.Send(new IPCValueWrapper<GlobalConfigIpc>(value1, "")), (Exception e)=> {Log(e);});
		}

		public void SendRequestUiConfig(bool value1)
		{
			_sendRequestUiConfigDisposable.Disposable = null;
			_sendRequestUiConfigDisposable.Disposable = _sendRequestUiConfig.ObservePipe
				.Take(1)
				.FinallySafe(()=> _sendRequestUiConfigDisposable.Disposable = null, (Exception e)=> {Log(e);})
				.Subscribe(it => it.Send(new IPCValueWrapper<bool>(value1, "")), (Exception e)=> {Log(e);});
		}

		protected override void Dispose(Boolean disposing)
		{
			if (!disposing) return;
			_disposables.Dispose((Exception e)=> {Log(e);});
		}
	}
}
#nullable disable
