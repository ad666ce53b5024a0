using System;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using Ixnotro.Common.Models;
using Ixnotro.Core.Interfaces.Records;
using Ixnotro.Common.Types;
using UtilsDisposables;
using UtilsIPC;
using UtilsCommon;
using Loggers;

namespace Ixnotro.Service.IPC
{
	/// <summary>Класс композитной сущности с порталами обмена</summary>
	public class ChannelIPCServer: DisposableBase
	{
		private PipeWrapper<SendMemoryPipe<IPCValueWrapper<AnalyticsModel>>> _r_ReturnAnalyticsModel_peplyPipe;
		private readonly IScheduler _ctx;
		private readonly SerialTrack _sendNameDisposable;
		private readonly PipeWrapper<SendMemoryPipe<IPCValueWrapper<string>>> _sendName;
		private readonly SerialTrack _sendPermissionDisposable;
		private readonly PipeWrapper<SendMemoryPipe<IPCValueWrapper<int>>> _sendPermission;
		private readonly SerialTrack _sendEventsDisposable;
		private readonly PipeWrapper<SendMemoryPipe<IPCValueWrapper<EventModelsCollection>>> _sendEvents;
		private readonly SerialTrack _sendSnapshotDisposable;
		private readonly PipeWrapper<SendMemoryPipe<IPCValueWrapper<SnapshotModel>>> _sendSnapshot;
		private readonly SerialTrack _sendTrackMapDisposable;
		private readonly PipeWrapper<SendMemoryPipe<IPCValueWrapper<SnapshotModel>>> _sendTrackMap;
		private readonly SerialTrack _sendAnalyticsModelDisposable;
		private readonly PipeWrapper<SendMemoryPipe<IPCValueWrapper<AnalyticsModel>>> _sendAnalyticsModel;
		private readonly SerialTrack _sendPresetModelDisposable;
		private readonly PipeWrapper<SendMemoryPipe<IPCValueWrapper<AnalyticsInfoModel>>> _sendPresetModel;
		private readonly SerialTrack _sendRecordingStateDisposable;
		private readonly PipeWrapper<SendMemoryPipe<IPCValueWrapper<RecordingStatusModel>>> _sendRecordingState;
		private readonly SerialTrack _sendDropDisposable;
		private readonly PipeWrapper<SendMemoryPipe<IPCValueWrapper<string>>> _sendDrop;
		private readonly SerialTrack _sendDoubleClickDisposable;
		private readonly PipeWrapper<SendMemoryPipe<IPCValueWrapper<bool>>> _sendDoubleClick;
		private readonly SerialTrack _sendRequestRemoveDisposable;
		private readonly PipeWrapper<SendMemoryPipe<IPCValueWrapper<bool>>> _sendRequestRemove;
		private readonly SerialTrack _sendRequestVideoArchiveDisposable;
		private readonly PipeWrapper<SendMemoryPipe<IPCValueWrapper<Guid>>> _sendRequestVideoArchive;
		private readonly SerialTrack _sendChannelStateDisposable;
		private readonly PipeWrapper<SendMemoryPipe<IPCValueWrapper<ChannelStatesModel>>> _sendChannelState;
		private readonly PipeWrapper<ReceiveMemoryPipe<IPCValueWrapper<bool>>> _receiveRequestSnapshot;
		private readonly PipeWrapper<ReceiveMemoryPipe<IPCValueWrapper<bool>>> _receiveRequestTrackMap;
		private readonly PipeWrapper<ReceiveMemoryPipe<IPCValueWrapper<bool>>> _receiveResetTrackMap;
		private readonly PipeWrapper<ReceiveMemoryPipe<IPCValueWrapper<bool>>> _receiveRequestAnalyticsModel;
		private readonly PipeWrapper<ReceiveMemoryPipe<IPCValueWrapper<bool>>> _receive_r_ReturnAnalyticsModel;
		private readonly PipeWrapper<ReceiveMemoryPipe<IPCValueWrapper<bool>>> _receiveRequestPresetModel;
		private readonly PipeWrapper<ReceiveMemoryPipe<IPCValueWrapper<VideoPipeContext>>> _receiveVideoPipeContext;
		private readonly PipeWrapper<ReceiveMemoryPipe<IPCValueWrapper<bool>>> _receiveMainWindow;
		private readonly PipeWrapper<ReceiveMemoryPipe<IPCValueWrapper<long, SettingsType>>> _receiveRequestChannelSettings;
		private string _id;

		/// <summary>Подписка на запуск запроса снэпшота</summary>
		public IObservable<IPCValueWrapper<bool>> ObserveRequestSnapshot { get; }

		/// <summary>Подписка на запуск запроса трек-карты</summary>
		public IObservable<IPCValueWrapper<bool>> ObserveRequestTrackMap { get; }

		/// <summary>Подписка на запуск сброса трек-карты</summary>
		public IObservable<IPCValueWrapper<bool>> ObserveResetTrackMap { get; }

		/// <summary>Подписка на запуск запроса аналитических показателей</summary>
		public IObservable<IPCValueWrapper<bool>> ObserveRequestAnalyticsModel { get; }

		/// <summary>Подписка на запуск запроса аналитических показателей</summary>
		public IObservable<IPCValueWrapper<bool>> Observe_r_ReturnAnalyticsModel { get; }

		/// <summary>Подписка на запуск запроса пресета</summary>
		public IObservable<IPCValueWrapper<bool>> ObserveRequestPresetModel { get; }

		/// <summary>Подписка на запрос с информацией, что можно запускать конвеер видеопотока</summary>
		public IObservable<IPCValueWrapper<VideoPipeContext>> ObserveVideoPipeContext { get; }

		/// <summary>Подписка на принятие необходимости отправить информацию о запущенном и нормализованном стриме, если это канал с индексом 0</summary>
		public IObservable<IPCValueWrapper<bool>> ObserveMainWindow { get; }

		/// <summary>Подписка на принятие необходимости отправить данные о настройках канала</summary>
		public IObservable<IPCValueWrapper<long, SettingsType>> ObserveRequestChannelSettings { get; }

		/// <summary>Подписка на готовность обменных портов</summary>
		public IObservable<bool> ObserveReady { get; }

		private readonly UtilsDisposables.CompositeTrack _disposables = new UtilsDisposables.CompositeTrack();

		/// <param name="retModel">Модель с подписками на события запросов в сервис</param>
		public ChannelIPCServer(IScheduler ctx, ChannelIPCServerModel retModel, string id = "") : base()
		{
			// запросы обмена методов Application
			_id = id;
			_ctx = ctx;

			_sendNameDisposable = _disposables.AddNew(new SerialTrack());
			_sendName = _disposables.AddNew(new PipeWrapper<SendMemoryPipe<IPCValueWrapper<string>>>(ctx, () => new SendMemoryPipe<IPCValueWrapper<string>>("Name" + id, 1024 * 1024, false)));
			_sendPermissionDisposable = _disposables.AddNew(new SerialTrack());
			_sendPermission = _disposables.AddNew(new PipeWrapper<SendMemoryPipe<IPCValueWrapper<int>>>(ctx, () => new SendMemoryPipe<IPCValueWrapper<int>>("Permission" + id, 1024 * 1024, false)));
			_sendEventsDisposable = _disposables.AddNew(new SerialTrack());
			_sendEvents = _disposables.AddNew(new PipeWrapper<SendMemoryPipe<IPCValueWrapper<EventModelsCollection>>>(ctx, () => new SendMemoryPipe<IPCValueWrapper<EventModelsCollection>>("Events" + id, 1024 * 1024 * 2, false)));
			_sendSnapshotDisposable = _disposables.AddNew(new SerialTrack());
			_sendSnapshot = _disposables.AddNew(new PipeWrapper<SendMemoryPipe<IPCValueWrapper<SnapshotModel>>>(ctx, () => new SendMemoryPipe<IPCValueWrapper<SnapshotModel>>("Snapshot" + id, 1024 * 1024 * 20, false)));
			_sendTrackMapDisposable = _disposables.AddNew(new SerialTrack());
			_sendTrackMap = _disposables.AddNew(new PipeWrapper<SendMemoryPipe<IPCValueWrapper<SnapshotModel>>>(ctx, () => new SendMemoryPipe<IPCValueWrapper<SnapshotModel>>("TrackMap" + id, 1024 * 1024 * 20, false)));
			_sendAnalyticsModelDisposable = _disposables.AddNew(new SerialTrack());
			_sendAnalyticsModel = _disposables.AddNew(new PipeWrapper<SendMemoryPipe<IPCValueWrapper<AnalyticsModel>>>(ctx, () => new SendMemoryPipe<IPCValueWrapper<AnalyticsModel>>("AnalyticsModel" + id, 1024 * 1024 * 1, false)));
			_sendPresetModelDisposable = _disposables.AddNew(new SerialTrack());
			_sendPresetModel = _disposables.AddNew(new PipeWrapper<SendMemoryPipe<IPCValueWrapper<AnalyticsInfoModel>>>(ctx, () => new SendMemoryPipe<IPCValueWrapper<AnalyticsInfoModel>>("PresetModel" + id, 1024 * 102, false)));
			_sendRecordingStateDisposable = _disposables.AddNew(new SerialTrack());
			_sendRecordingState = _disposables.AddNew(new PipeWrapper<SendMemoryPipe<IPCValueWrapper<RecordingStatusModel>>>(ctx, () => new SendMemoryPipe<IPCValueWrapper<RecordingStatusModel>>("RecordingState" + id, 1024 * 1024, false)));
			_sendDropDisposable = _disposables.AddNew(new SerialTrack());
			_sendDrop = _disposables.AddNew(new PipeWrapper<SendMemoryPipe<IPCValueWrapper<string>>>(ctx, () => new SendMemoryPipe<IPCValueWrapper<string>>("Drop" + id, 1024 * 1024, false)));
			_sendDoubleClickDisposable = _disposables.AddNew(new SerialTrack());
			_sendDoubleClick = _disposables.AddNew(new PipeWrapper<SendMemoryPipe<IPCValueWrapper<bool>>>(ctx, () => new SendMemoryPipe<IPCValueWrapper<bool>>("DoubleClick" + id, 1024, false)));
			_sendRequestRemoveDisposable = _disposables.AddNew(new SerialTrack());
			_sendRequestRemove = _disposables.AddNew(new PipeWrapper<SendMemoryPipe<IPCValueWrapper<bool>>>(ctx, () => new SendMemoryPipe<IPCValueWrapper<bool>>("RequestRemove" + id, 1024, false)));
			_sendRequestVideoArchiveDisposable = _disposables.AddNew(new SerialTrack());
			_sendRequestVideoArchive = _disposables.AddNew(new PipeWrapper<SendMemoryPipe<IPCValueWrapper<Guid>>>(ctx, () => new SendMemoryPipe<IPCValueWrapper<Guid>>("RequestVideoArchive" + id, 1024, false)));
			_sendChannelStateDisposable = _disposables.AddNew(new SerialTrack());
			_sendChannelState = _disposables.AddNew(new PipeWrapper<SendMemoryPipe<IPCValueWrapper<ChannelStatesModel>>>(ctx, () => new SendMemoryPipe<IPCValueWrapper<ChannelStatesModel>>("ChannelState" + id, 1024 * 1024, false)));

			// запросы обмена методов Service
			_receiveRequestSnapshot = _disposables.AddNew(new PipeWrapper<ReceiveMemoryPipe<IPCValueWrapper<bool>>>(ctx, () => new ReceiveMemoryPipe<IPCValueWrapper<bool>>("RequestSnapshot" + id, 1024, false, true)));
			_receiveRequestTrackMap = _disposables.AddNew(new PipeWrapper<ReceiveMemoryPipe<IPCValueWrapper<bool>>>(ctx, () => new ReceiveMemoryPipe<IPCValueWrapper<bool>>("RequestTrackMap" + id, 1024, false, true)));
			_receiveResetTrackMap = _disposables.AddNew(new PipeWrapper<ReceiveMemoryPipe<IPCValueWrapper<bool>>>(ctx, () => new ReceiveMemoryPipe<IPCValueWrapper<bool>>("ResetTrackMap" + id, 1024, false, true)));
			_receiveRequestAnalyticsModel = _disposables.AddNew(new PipeWrapper<ReceiveMemoryPipe<IPCValueWrapper<bool>>>(ctx, () => new ReceiveMemoryPipe<IPCValueWrapper<bool>>("RequestAnalyticsModel" + id, 1024, false, true)));
			_receive_r_ReturnAnalyticsModel = _disposables.AddNew(new PipeWrapper<ReceiveMemoryPipe<IPCValueWrapper<bool>>>(ctx, () => new ReceiveMemoryPipe<IPCValueWrapper<bool>>("_r_ReturnAnalyticsModel" + id, 1024 * 1024, false, false)));
			_r_ReturnAnalyticsModel_peplyPipe = _disposables.AddNew(new PipeWrapper<SendMemoryPipe<IPCValueWrapper<AnalyticsModel>>>(ctx, () => new SendMemoryPipe<IPCValueWrapper<AnalyticsModel>>("_r_ReturnAnalyticsModel_" + id + "_ReplayPipe", 1024 * 1024, false)));
			_receiveRequestPresetModel = _disposables.AddNew(new PipeWrapper<ReceiveMemoryPipe<IPCValueWrapper<bool>>>(ctx, () => new ReceiveMemoryPipe<IPCValueWrapper<bool>>("RequestPresetModel" + id, 1024, false, true)));
			_receiveVideoPipeContext = _disposables.AddNew(new PipeWrapper<ReceiveMemoryPipe<IPCValueWrapper<VideoPipeContext>>>(ctx, () => new ReceiveMemoryPipe<IPCValueWrapper<VideoPipeContext>>("VideoPipeContext" + id, 1024 * 1024, false, false)));
			_receiveMainWindow = _disposables.AddNew(new PipeWrapper<ReceiveMemoryPipe<IPCValueWrapper<bool>>>(ctx, () => new ReceiveMemoryPipe<IPCValueWrapper<bool>>("MainWindow" + id, 1024, false, false)));
			_receiveRequestChannelSettings = _disposables.AddNew(new PipeWrapper<ReceiveMemoryPipe<IPCValueWrapper<long, SettingsType>>>(ctx, () => new ReceiveMemoryPipe<IPCValueWrapper<long, SettingsType>>("RequestChannelSettings" + id, 1024 * 10, false, true)));
			ObserveRequestSnapshot = _receiveRequestSnapshot.ObservePipe
				.Select(i => i.ObserveValue, e => LoggerEx.Log(e))
				.Switch();
			ObserveRequestTrackMap = _receiveRequestTrackMap.ObservePipe
				.Select(i => i.ObserveValue, e => LoggerEx.Log(e))
				.Switch();
			ObserveResetTrackMap = _receiveResetTrackMap.ObservePipe
				.Select(i => i.ObserveValue, e => LoggerEx.Log(e))
				.Switch();
			ObserveRequestAnalyticsModel = _receiveRequestAnalyticsModel.ObservePipe
				.Select(i => i.ObserveValue, e => LoggerEx.Log(e))
				.Switch();
			ObserveRequestPresetModel = _receiveRequestPresetModel.ObservePipe
				.Select(i => i.ObserveValue, e => LoggerEx.Log(e))
				.Switch();
			ObserveVideoPipeContext = _receiveVideoPipeContext.ObservePipe
				.Select(i => i.ObserveValue, e => LoggerEx.Log(e))
				.Switch();
			ObserveMainWindow = _receiveMainWindow.ObservePipe
				.Select(i => i.ObserveValue, e => LoggerEx.Log(e))
				.Switch();
			ObserveRequestChannelSettings = _receiveRequestChannelSettings.ObservePipe
				.Select(i => i.ObserveValue, e => LoggerEx.Log(e))
				.Switch();

			// запросы обмена методов-обработчиков Application
			_disposables.AddNew(new SerialTrack());
			var subj_r_ReturnAnalyticsModelRepl = new Subject<IPCValueWrapper<bool>>();
			Observe_r_ReturnAnalyticsModel = subj_r_ReturnAnalyticsModelRepl;
			_receive_r_ReturnAnalyticsModel.ObservePipe
				.Select(i => i.ObserveValue, e => LoggerEx.Log(e))
				.Switch()
				.Select(i => {
					subj_r_ReturnAnalyticsModelRepl.OnNext(i);
					return new { i.Value1 };
				}, e => LoggerEx.Log(e))
				.Select(i => retModel.Ret_r_ReturnAnalyticsModel(i.Value1))
				.Concat()
				.Subscribe(it => _r_ReturnAnalyticsModel_peplyPipe.Pipe.Send(new IPCValueWrapper<AnalyticsModel>(it)), e => LoggerEx.Log(e), _disposables);
			ObserveReady = Observable.CombineLatest(new[] {
					_receiveRequestSnapshot.ObserveReady, 
					_receiveRequestTrackMap.ObserveReady, 
					_receiveResetTrackMap.ObserveReady, 
					_receiveRequestAnalyticsModel.ObserveReady, 
					_receive_r_ReturnAnalyticsModel.ObserveReady, 
					_receiveRequestPresetModel.ObserveReady, 
					_receiveVideoPipeContext.ObserveReady, 
					_receiveMainWindow.ObserveReady, 
					_receiveRequestChannelSettings.ObserveReady, 
					_sendName.ObserveReady, 
					_sendPermission.ObserveReady, 
					_sendEvents.ObserveReady, 
					_sendSnapshot.ObserveReady, 
					_sendTrackMap.ObserveReady, 
					_sendAnalyticsModel.ObserveReady, 
					_sendPresetModel.ObserveReady, 
					_sendRecordingState.ObserveReady, 
					_sendDrop.ObserveReady, 
					_sendDoubleClick.ObserveReady, 
					_sendRequestRemove.ObserveReady, 
					_sendRequestVideoArchive.ObserveReady, 
					_sendChannelState.ObserveReady })
				.Select(_ => true);
		}

		/// <summary>Пересылка свойства Name</summary>
		public void SendName(string value1)
		{
			_sendNameDisposable.Disposable = null; _sendNameDisposable.Disposable = _sendName.ObservePipe.Take(1).FinallySafe(() => _sendNameDisposable.Disposable = null, (e) => LoggerEx.Log(e)).Subscribe(it => it.Send(new IPCValueWrapper<string>(value1)), (e) => LoggerEx.Log(e));
		}

		/// <summary>Пересылка свойства Permission</summary>
		public void SendPermission(int value1)
		{
			_sendPermissionDisposable.Disposable = null; _sendPermissionDisposable.Disposable = _sendPermission.ObservePipe.Take(1).FinallySafe(() => _sendPermissionDisposable.Disposable = null, (e) => LoggerEx.Log(e)).Subscribe(it => it.Send(new IPCValueWrapper<int>(value1)), (e) => LoggerEx.Log(e));
		}

		/// <summary>Пересылка свойства Events</summary>
		public void SendEvents(EventModelsCollection value1)
		{
			_sendEventsDisposable.Disposable = null; _sendEventsDisposable.Disposable = _sendEvents.ObservePipe.Take(1).FinallySafe(() => _sendEventsDisposable.Disposable = null, (e) => LoggerEx.Log(e)).Subscribe(it => it.Send(new IPCValueWrapper<EventModelsCollection>(value1)), (e) => LoggerEx.Log(e));
		}

		/// <summary>Пересылка свойства Snapshot</summary>
		public void SendSnapshot(SnapshotModel value1)
		{
			_sendSnapshotDisposable.Disposable = null; _sendSnapshotDisposable.Disposable = _sendSnapshot.ObservePipe.Take(1).FinallySafe(() => _sendSnapshotDisposable.Disposable = null, (e) => LoggerEx.Log(e)).Subscribe(it => it.Send(new IPCValueWrapper<SnapshotModel>(value1)), (e) => LoggerEx.Log(e));
		}

		/// <summary>Пересылка свойства TrackMap</summary>
		public void SendTrackMap(SnapshotModel value1)
		{
			_sendTrackMapDisposable.Disposable = null; _sendTrackMapDisposable.Disposable = _sendTrackMap.ObservePipe.Take(1).FinallySafe(() => _sendTrackMapDisposable.Disposable = null, (e) => LoggerEx.Log(e)).Subscribe(it => it.Send(new IPCValueWrapper<SnapshotModel>(value1)), (e) => LoggerEx.Log(e));
		}

		/// <summary>Пересылка свойства AnalyticsModel</summary>
		public void SendAnalyticsModel(AnalyticsModel value1)
		{
			_sendAnalyticsModelDisposable.Disposable = null; _sendAnalyticsModelDisposable.Disposable = _sendAnalyticsModel.ObservePipe.Take(1).FinallySafe(() => _sendAnalyticsModelDisposable.Disposable = null, (e) => LoggerEx.Log(e)).Subscribe(it => it.Send(new IPCValueWrapper<AnalyticsModel>(value1)), (e) => LoggerEx.Log(e));
		}

		/// <summary>Пересылка свойства PresetModel</summary>
		public void SendPresetModel(AnalyticsInfoModel value1)
		{
			_sendPresetModelDisposable.Disposable = null; _sendPresetModelDisposable.Disposable = _sendPresetModel.ObservePipe.Take(1).FinallySafe(() => _sendPresetModelDisposable.Disposable = null, (e) => LoggerEx.Log(e)).Subscribe(it => it.Send(new IPCValueWrapper<AnalyticsInfoModel>(value1)), (e) => LoggerEx.Log(e));
		}

		/// <summary>Пересылка свойства RecordingState</summary>
		public void SendRecordingState(RecordingStatusModel value1)
		{
			_sendRecordingStateDisposable.Disposable = null; _sendRecordingStateDisposable.Disposable = _sendRecordingState.ObservePipe.Take(1).FinallySafe(() => _sendRecordingStateDisposable.Disposable = null, (e) => LoggerEx.Log(e)).Subscribe(it => it.Send(new IPCValueWrapper<RecordingStatusModel>(value1)), (e) => LoggerEx.Log(e));
		}

		/// <summary>Пересылка свойства Drop</summary>
		public void SendDrop(string value1)
		{
			_sendDropDisposable.Disposable = null; _sendDropDisposable.Disposable = _sendDrop.ObservePipe.Take(1).FinallySafe(() => _sendDropDisposable.Disposable = null, (e) => LoggerEx.Log(e)).Subscribe(it => it.Send(new IPCValueWrapper<string>(value1)), (e) => LoggerEx.Log(e));
		}

		/// <summary>Пересылка свойства DoubleClick</summary>
		public void SendDoubleClick(bool value1)
		{
			_sendDoubleClickDisposable.Disposable = null; _sendDoubleClickDisposable.Disposable = _sendDoubleClick.ObservePipe.Take(1).FinallySafe(() => _sendDoubleClickDisposable.Disposable = null, (e) => LoggerEx.Log(e)).Subscribe(it => it.Send(new IPCValueWrapper<bool>(value1)), (e) => LoggerEx.Log(e));
		}

		/// <summary>Пересылка свойства RequestRemove</summary>
		public void SendRequestRemove(bool value1)
		{
			_sendRequestRemoveDisposable.Disposable = null; _sendRequestRemoveDisposable.Disposable = _sendRequestRemove.ObservePipe.Take(1).FinallySafe(() => _sendRequestRemoveDisposable.Disposable = null, (e) => LoggerEx.Log(e)).Subscribe(it => it.Send(new IPCValueWrapper<bool>(value1)), (e) => LoggerEx.Log(e));
		}

		/// <summary>Пересылка свойства RequestVideoArchive</summary>
		public void SendRequestVideoArchive(Guid value1)
		{
			_sendRequestVideoArchiveDisposable.Disposable = null; _sendRequestVideoArchiveDisposable.Disposable = _sendRequestVideoArchive.ObservePipe.Take(1).FinallySafe(() => _sendRequestVideoArchiveDisposable.Disposable = null, (e) => LoggerEx.Log(e)).Subscribe(it => it.Send(new IPCValueWrapper<Guid>(value1)), (e) => LoggerEx.Log(e));
		}

		/// <summary>Пересылка свойства ChannelState</summary>
		public void SendChannelState(ChannelStatesModel value1)
		{
			_sendChannelStateDisposable.Disposable = null; _sendChannelStateDisposable.Disposable = _sendChannelState.ObservePipe.Take(1).FinallySafe(() => _sendChannelStateDisposable.Disposable = null, (e) => LoggerEx.Log(e)).Subscribe(it => it.Send(new IPCValueWrapper<ChannelStatesModel>(value1)), (e) => LoggerEx.Log(e));
		}

		protected override void Dispose(bool disposing)
		{
			if (!disposing)
			{
			    return;
			}
			_disposables.Dispose(e => LoggerEx.Log(e));
		}
	}
}
