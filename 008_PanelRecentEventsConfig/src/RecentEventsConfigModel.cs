/*
 * Holds the enabled event types and gives the model value equality. Two models are equal when
 * their arrays match element by element, and the hash is built from the elements' joined string
 * forms.
 */
using Ixnotro.Common.Models;
using UtilsCommon;

namespace PanelRecentEvents.Config
{
    public class RecentEventsConfigModel
    {
        public EventTypeModels[] EventTypes { get; }

        public RecentEventsConfigModel(EventTypeModels[] eventTypes)
        {
            // Replacing null with an empty array lets Equals and GetHashCode read EventTypes
            // without null checks.
            EventTypes = eventTypes ?? new EventTypeModels[0];
        }

        #region Equal operators

        public static bool operator ==(RecentEventsConfigModel m1, RecentEventsConfigModel m2) =>
            Equals(m1, m2);

        // ReSharper disable once ArrangeRedundantParentheses
        public static bool operator !=(RecentEventsConfigModel m1, RecentEventsConfigModel m2) =>
            !(m1 == m2);

        #endregion


        public override bool Equals(object obj) =>
            obj is RecentEventsConfigModel model && Equals(this, model);

        /// <summary>
        /// Arrays with equal elements join to the same string and so get the same hash.
        /// </summary>
        public override int GetHashCode() =>
            string.Join("", EventTypes).GetHashCode();

        private static bool Equals(RecentEventsConfigModel m1, RecentEventsConfigModel m2)
        {
            // The same instance, or both null, counts as equal before any array is compared.
            if (ReferenceEquals(m1, m2)) return true;
            if (m1 is null) return false;
            if (m2 is null) return false;

            return m1.EventTypes.ArrayEquals(m2.EventTypes, (e1, e2) => e1 == e2);
        }
    }
}
