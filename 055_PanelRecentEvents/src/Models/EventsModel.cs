/*
 * Immutable bundle describing one channel's recent events, handed to the view model's Start, which
 * turns each event into an EventViewModel and then trims that channel's items to Count.
 */
using System;
using Ixnotro.Common.Models;
using Ixnotro.Common.Types;
using UtilsCommon;

namespace PanelRecentEvents.Models
{
    internal class EventsModel
    {
        public EventModel[] Events { get; }
        public Id<ICoreChannelConfigModel> ChannelId { get; }
        /// <summary>
        /// Upper bound on how many items for ChannelId the view model keeps; the older ones beyond
        /// it are removed and disposed.
        /// </summary>
        public int Count { get; }
        public IObservable<String> ObserveChannelName { get; }
        public String RecentSnapshotName { get; }

        public EventsModel(EventModel[] events, String snapName, Id<ICoreChannelConfigModel> id, IObservable<String> observeChannelName, Int32 count)
        {
            RecentSnapshotName = snapName;
            ObserveChannelName = observeChannelName;
            Count = count;
            Events = events;
            ChannelId = id;
        }
    }
}
