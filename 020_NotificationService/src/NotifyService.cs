/*
 * Keeps the current set of notifications in a dictionary and, after every add, remove or explicit
 * request, sends the whole set as an array through an IPC server. Every read and write of the
 * dictionary goes through _ctx.Invoke, and IPC events are observed on that same scheduler, an
 * EventLoopScheduler that runs its work on one thread. The IPC server drives two paths: a remove
 * request removes a notification by string id, and an initial-info request resends the full set.
 * Private handlers turn server responses into clearing or raising the invalid-time and
 * duplicate-channel notifications.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Concurrency;
using System.Reactive.Subjects;
using System.Runtime.CompilerServices;
using Ixnotro.Communication.Core.Messages;
using Ixnotro.Communication.Core.Models;
using Ixnotro.Communication.Core.Services;
using Ixnotro.Common.Models;
using Ixnotro.Common.Types;
using ValvoNia.Interfaces.Types;
using Loggers;
using NotificationService.Contract;
using NotifyService.IPC;
using UtilsCommon;
using UtilsDisposables;
using UtilsIPC;
using Unit = System.Reactive.Unit;

namespace NotificationService
{
	public class NotifyService : DisposableBase, IServiceNotificationService, INotificationService
	{
		private readonly NotifyIPCServer                            _ipcServer;
		private readonly IScheduler                                 _ctx;
		/// <summary>
		/// Keyed by each model's Id, so adding a model whose Id is already present replaces the
		/// earlier entry instead of adding a second one.
		/// </summary>
		private readonly Dictionary<Id<NotifyModel>, NotifyModel> _notifications;
		public IObservable<NotifyModel[]>   ObserveNotifications   { get; }
		public IObservable<Unit> ObserveRequestLocationInit => _subjRequestLocationInit;

		private readonly ISubject<Unit>             _subjRequestLocationInit = new Subject<Unit>();
		private readonly CompositeTrack _disposables             = new CompositeTrack();

		public NotifyService(int brandId)
		{
			// This scheduler is shared by IPC event handling and all dictionary changes.
			_ctx          = new EventLoopScheduler();
			// Added to _disposables, so disposing this service also disposes the server.
			_ipcServer    = _disposables.AddNew(new NotifyIPCServer(_ctx, brandId.ToString()));
			_notifications = new Dictionary<Id<NotifyModel>, NotifyModel>();

			// Value1 of a remove request is used as the string id of the notification to drop.
			SafeEx.Subscribe(_ipcServer.ObserveRemoveNotification.ObserveOnSafe(_ctx), it => ProceedUiRequest(it.Value1),
				e => LoggerEx.Log(e), _disposables);
			SafeEx.Subscribe(_ipcServer.ObserveRequestInitialInfo.ObserveOnSafe(_ctx), it => SendNotifications(),
				e => LoggerEx.Log(e), _disposables);
		}

		/// <summary>
		/// Pairs a sent message with its response. MsgType and Code are read from them on each
		/// access, so neither may be null when those properties are used.
		/// </summary>
		private class MsgResponse
		{
			public Type              MsgType { get { return Msg.GetType(); } }
			public Message           Msg      { get; }
			public ResponseModel     Response { get; }
			public ResponseCodes     Code     { get { return Response.Response.Code; } }

			public MsgResponse(Message msg, ResponseModel response)
			{
				Msg = msg;
				Response = response;
			}
		}

		/// <summary>
		/// The dictionary write and the snapshot send run later as a _ctx work item, possibly after
		/// this method returns. Errors there are logged, not thrown to the caller.
		/// </summary>
		public void AddNotification(NotifyModel inmodel, [CallerMemberName] string Caller = "")
		{
			var model = inmodel;
			_ctx.Invoke(() =>
			{
				_notifications[model.Id] = model;
				// ToArray takes a snapshot, so later changes to the dictionary do not change the
				// array that was sent.
				_ipcServer.SendServiceNotifications(_notifications.Values.ToArray());
			}, e => LoggerEx.Log(e), _disposables);
		}
		public void RemoveNotification(Id<NotifyModel> inId, [CallerMemberName] string Caller = "<NONE>", [CallerLineNumber] int ln = -1)
		{
			var id = inId;
			_ctx.Invoke(() =>
			{
				// Removing an id that is not present leaves the dictionary unchanged, but the
				// snapshot is still sent.
				_notifications.Remove(id);
				_ipcServer.SendServiceNotifications(_notifications.Values.ToArray());
			}, e => LoggerEx.Log(e), _disposables);
		}
		public void RequestInitialInto() { SendNotifications(); }
		public void SendNotifications()
		{
			_ctx.Invoke(() => { _ipcServer.SendServiceNotifications(_notifications.Values.ToArray()); }, e => LoggerEx.Log(e), _disposables);
		}
		private void ProceedUiRequest(string id)
		{
			RemoveNotification(new Id<NotifyModel>(id));
		}
		/// <summary>
		/// Clears the duplicate-channel notification first. Then, only when the response is a
		/// ResponseInvalidNonce, it raises an invalid-time notification with its result read as a
		/// POSIX time.
		/// </summary>
		private void ResponseInvalidNonce(MsgResponse resp)
		{
			ResetDuplicateNotifications();

			if (!(resp.Response.Response is ResponseInvalidNonce r)) return;
			AddNotification(new InvalidTimeNotifyModel(r.result.FromPosix()));
		}
		public void AddDuplicateChannelNotification(ResponseDublicateChannels resp)
		{
			if (resp is null) return;
			// Each entry goes through LightLicense.RestoreId and is parsed as a Guid. Results
			// equal to Guid.Empty are dropped, so three entries with one yielding Guid.Empty give
			// a model holding two Guids.
			var guids = resp.result.Select(i => StringEx.ParseGuid(LightLicense.RestoreId(i))).Where(guid => guid != Guid.Empty).ToArray();

			AddNotification(new DuplicateNotifyModel(guids));
		}
		public void AddWrongPresetNotification(WrongPresetNotifyModel notif) 
		{
			AddNotification(notif);
		}
		public void RemoveAddWrongPresetNotification(PresetTypes ptype, Id<ICoreChannelConfigModel> internalId)
		{
			// AI, Face and AI people (overhead) presets each have a notification to remove; other
			// preset types do nothing.
			if (ptype == PresetTypes.AiPreset)
			{
				RemoveNotification(WrongPresetAiModel.GetId(internalId.Value));
			}
			if (ptype == PresetTypes.FacePreset)
			{
				RemoveNotification(WrongPresetFaceModel.GetId(internalId.Value));
			}
			if (ptype == PresetTypes.AiPeoplePreset)
			{
				RemoveNotification(WrongPresetAiOverheadModel.GetId(internalId.Value));
			}
		}
		/// <summary>
		/// Mirrors ResponseInvalidNonce: it clears the invalid-time notification, then builds a
		/// duplicate-channel notification from the response's ids in the same way as
		/// AddDuplicateChannelNotification.
		/// </summary>
		private void ResponseDuplicateChannel(MsgResponse resp)
		{
			ResetInvalidNonceNotifications();

			if (!(resp.Response.Response is ResponseDublicateChannels r)) return;
			var guids = r.result.Select(i => StringEx.ParseGuid(LightLicense.RestoreId(i))).Where(guid => guid != Guid.Empty).ToArray();

			AddNotification(new DuplicateNotifyModel(guids));
		}
		/// <summary>
		/// This handler and the similar failure handlers below act only when the failed message was
		/// a MessageInitLocation. In that case they clear both the invalid-time and duplicate
		/// notifications.
		/// </summary>
		private void ResponseAccessDenied(MsgResponse resp)
		{
			if (resp.Msg is MessageInitLocation)
			{
				ResetInitLocationsNotifications();
			}
		}
		private void ResponseBadRequest(MsgResponse resp)
		{
			if (resp.Msg is MessageInitLocation)
			{
				ResetInitLocationsNotifications();
			}
		}
		private void ResponseConnectionFail(MsgResponse resp)
		{
			if (resp.Msg is MessageInitLocation)
			{
				ResetInitLocationsNotifications();
			}
		}
		private void ResponseInternal(MsgResponse resp)
		{
			if (resp.Msg is MessageInitLocation)
			{
				ResetInitLocationsNotifications();
			}
		}
		private void ResponseMissingLocation(MsgResponse resp)
		{
			if (resp.Msg is MessageInitLocation)
			{
				ResetInitLocationsNotifications();
			}
		}
		private void ResponseResponseFail(MsgResponse resp)
		{
			if (resp.Msg is MessageInitLocation)
			{
				ResetInitLocationsNotifications();
			}
		}
		private void ResponseMaintenance(MsgResponse resp)
		{
			if (resp.Msg is MessageInitLocation)
			{
				ResetInitLocationsNotifications();
			}
		}
		/// <summary>
		/// A successful location init clears the duplicate-channel notification, and any success
		/// clears the invalid-time one.
		/// </summary>
		private void ResponseSuccess(MsgResponse resp)
		{
			if (resp.Msg is MessageInitLocation)
			{
				ResetDuplicateNotifications();
			}
			ResetInvalidNonceNotifications();
		}
		private void ResponseUnknownError(MsgResponse resp)
		{
			if (resp.Msg is MessageInitLocation)
			{
				ResetInitLocationsNotifications();
			}
		}
		/// <summary>
		/// Removes entries by each model type's TypeId, so only entries whose Id equals that TypeId
		/// are cleared.
		/// </summary>
		private void ResetInitLocationsNotifications()
		{
			RemoveNotification(InvalidTimeNotifyModel.TypeId);
			RemoveNotification(DuplicateNotifyModel.TypeId);
		}
		private void ResetDuplicateNotifications()
		{
			RemoveNotification(DuplicateNotifyModel.TypeId);
		}
		private void ResetInvalidNonceNotifications()
		{
			RemoveNotification(InvalidTimeNotifyModel.TypeId);
		}
		/// <summary>
		/// Only the managed path disposes anything. _disposables holds the IPC server, the two
		/// subscriptions and whatever the Invoke calls registered with it.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (!disposing) return;
			_disposables.Dispose();
		}
	}
}
