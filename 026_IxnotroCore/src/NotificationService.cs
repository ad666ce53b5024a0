/*
 * Keeps a list of notifications, one per Id, and publishes a full array copy after every add or
 * remove. The replay subject keeps the latest snapshot, so late subscribers get the current list
 * at once.
 */
using NotificationService.Contract;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Subjects;

namespace Ixnotro.Core
{
    public class NotificationService : global::NotificationService.Contract.INotificationService
    {
        /// <summary>
        /// A buffer of 1 replays only the newest snapshot, and nothing is replayed before the first
        /// publish.
        /// </summary>
        private ReplaySubject<NotifyModel[]> _subjNotification = new ReplaySubject<NotifyModel[]>(1);
        private readonly List<NotifyModel> _notifications = new List<NotifyModel>();

        public System.IObservable<NotifyModel[]> ObserveNotifications => _subjNotification;

        public void AddNotification(NotifyModel notif, [System.Runtime.CompilerServices.CallerMemberName] string Caller = "")
        {
            // An entry with the same Id is replaced and moved to the end: [A,B] plus a new A gives
            // [B,A].
            var listed = _notifications.FirstOrDefault(i => i.Id == notif.Id);
            if (listed != null)
                _notifications.Remove(listed);

            _notifications.Add(notif);
            _subjNotification.OnNext(_notifications.ToArray());
        }

        public void RemoveNotification(UtilsCommon.Id<NotifyModel> id, [System.Runtime.CompilerServices.CallerMemberName] string Caller = "", [System.Runtime.CompilerServices.CallerLineNumber] int ln = 0)
        {
            var listed = _notifications.FirstOrDefault(i => i.Id == id);
            if (listed != null)
                _notifications.Remove(listed);

            // This publishes even when the id was absent, so subscribers can receive an unchanged
            // list.
            _subjNotification.OnNext(_notifications.ToArray());
        }

        /// <summary>
        /// Republishes the current list, so a client that asks at start gets the full snapshot.
        /// </summary>
        public void RequestInitialInto() => _subjNotification.OnNext(_notifications.ToArray());
    }
}
