/*
 * Extends INotificationService with calls to send notifications and watch for location-init
 * requests, and to add duplicate-channel or wrong-preset notifications or remove one by preset
 * type and channel id.
 */
using Ixnotro.Common.Models;
using Ixnotro.Communication.Core.Models;
using NotificationService.Contract;
using System;
using System.Reactive;
using UtilsCommon;
using static Ixnotro.Common.Models.PresetTypes;

namespace Ixnotro.Communication.Core.Services
{
    public interface IServiceNotificationService : INotificationService
    {
        void SendNotifications();

        /// <summary>
        /// Emits Unit, so subscribers learn only that an init was requested, with no data.
        /// </summary>
        IObservable<Unit> ObserveRequestLocationInit { get; }
        void AddDuplicateChannelNotification(ResponseDublicateChannels responseDublicateChannels);
        void RemoveAddWrongPresetNotification(PresetTypes ptype, Id<Ixnotro.Common.Types.ICoreChannelConfigModel> internalId);

        void AddWrongPresetNotification(WrongPresetNotifyModel notif);
    }
}
