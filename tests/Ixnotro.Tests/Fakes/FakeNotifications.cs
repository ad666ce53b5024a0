using System;
using System.Collections.Generic;
using System.Reactive;
using System.Reactive.Linq;
using Ixnotro.Common.Models;
using Ixnotro.Communication.Core.Models;
using Ixnotro.Communication.Core.Services;
using NotificationService.Contract;
using UtilsCommon;

namespace Ixnotro.Tests.Fakes
{
    /// <summary>Notification service that records what the service parts add and remove.</summary>
    public sealed class FakeNotifications : IServiceNotificationService
    {
        private readonly List<NotifyModel> _added = new List<NotifyModel>();
        private readonly List<Id<NotifyModel>> _removed = new List<Id<NotifyModel>>();

        public NotifyModel[] Added { get { lock (_added) return _added.ToArray(); } }
        public Id<NotifyModel>[] Removed { get { lock (_added) return _removed.ToArray(); } }

        public void AddNotification(NotifyModel model, string Caller = "") { lock (_added) _added.Add(model); }
        public void RemoveNotification(Id<NotifyModel> id, string Caller = "", int ln = 0) { lock (_added) _removed.Add(id); }

        public IObservable<NotifyModel[]> ObserveNotifications => Observable.Never<NotifyModel[]>();
        public IObservable<Unit> ObserveRequestLocationInit => Observable.Never<Unit>();
        public void RequestInitialInto() { }
        public void SendNotifications() { }
        public void AddDuplicateChannelNotification(ResponseDublicateChannels responseDublicateChannels) { }
        public void RemoveAddWrongPresetNotification(PresetTypes ptype, Id<Ixnotro.Common.Types.ICoreChannelConfigModel> internalId) { }
        public void AddWrongPresetNotification(WrongPresetNotifyModel notif) { }
    }
}
