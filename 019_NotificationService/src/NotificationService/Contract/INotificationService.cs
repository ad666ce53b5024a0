/*
 * Defines the notification service contract: a stream of notification arrays, adding and removing
 * notifications, and a call to request initial information.
 */
using System;
using System.Runtime.CompilerServices;
using UtilsCommon;

namespace NotificationService.Contract
{
    public interface INotificationService
    {
        IObservable<NotifyModel[]> ObserveNotifications { get; }
        /// <summary>
        /// If Caller is omitted, it receives the calling member's name.
        /// </summary>
        void AddNotification(NotifyModel model,[CallerMemberName] string Caller = "");
        void RemoveNotification(Id<NotifyModel> id, [CallerMemberName] string Caller = "", [CallerLineNumber] int ln = 0);
        void RequestInitialInto();
    }
}
