using Ixnotro.Core.Interfaces;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Subjects;

namespace Ixnotro.Core
{
    /// <summary>
    /// Holds the current notification list and republishes a full snapshot after every add or
    /// remove, so subscribers never need to apply deltas.
    /// </summary>
    public class NotificationService : INotificationService
    {
        /// <summary>
        /// Buffer of one lets a late subscriber get the latest snapshot at once.
        /// </summary>
        private ReplaySubject<NotificationModel[]> _subjNotification = new ReplaySubject<NotificationModel[]>(1);
        private readonly List<NotificationModel> _notifications = new List<NotificationModel>();

        public System.IObservable<NotificationModel[]> ObserveNotifications => _subjNotification;

        public void AddNotification(NotificationModel notif)
        {
            // Adding with an existing Id replaces that entry, which then moves to the end of the
            // list.
            var listed = _notifications.FirstOrDefault(i => i.Id == notif.Id);
            if (listed != null)
                _notifications.Remove(listed);

            _notifications.Add(notif);
            _subjNotification.OnNext(_notifications.ToArray());
        }

        public void RemoveNotification(UtilsCommon.Id<NotificationModel> id)
        {
            var listed = _notifications.FirstOrDefault(i => i.Id == id);
            if (listed != null)
                _notifications.Remove(listed);

            // Publishes even when the id was not found, so subscribers may see an unchanged
            // snapshot.
            _subjNotification.OnNext(_notifications.ToArray());
        }
    }
}
