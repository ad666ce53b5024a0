/*
 * Notification service contract that extends INotificationService. It adds a SendNotifications
 * trigger, an IObservable<Unit> for location-init requests and a response hook taking a Message.
 * It also adds or removes duplicate-channel and wrong-preset notifications.
 */
using System;
using System.Reactive;
using System.Reactive.Linq;
using Ixnotro.Common.Types;
using Ixnotro.Communication.Messages;
using Ixnotro.Communication.Models;
using Ixnotro.Storage.Interfaces;
using NotificationService.Contract;
using UtilsCommon;

namespace Ixnotro.Communication.Services
{
    public interface IServiceNotificationService : INotificationService
    {
        void SendNotifications();

        IObservable<Unit> ObserveRequestLocationInit { get; }
        void ObserveResponse(Message msg);
        void AddDuplicateChannelNotification(ResponseDublicateChannels responseDublicateChannels);
        void RemoveAddWrongPresetNotification(Id<ICoreChannelConfigModel> internalId);
        void AddWrongPresetNotification(WrongPresetNotifyModel notif);
    }
}
