/*
 * A holder of notifications that callers add to or remove from by id, observed as arrays.
 */
using System;

using UtilsCommon;

namespace Ixnotro.Core.Interfaces
{
    public interface INotificationService
    {
        IObservable<NotificationModel[]> ObserveNotifications { get; }
        void AddNotification(NotificationModel notif);
        void RemoveNotification(Id<NotificationModel> id);
    }
}
