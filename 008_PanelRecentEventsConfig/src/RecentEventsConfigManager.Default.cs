using System;
using System.Linq;
using Ixnotro.Common.Models;

namespace PanelRecentEvents.Config
{
    public partial class RecentEventsConfigManager
    {
        /// <summary>
        /// First start shows every event type the settings dialog offers, that is all but the
        /// service types.
        /// </summary>
        private static RecentEventsConfig DefaultConfig()
        {
            var service = new[]
            {
                EventTypeModels.NonConnect, EventTypeModels.UpStreamRestart, EventTypeModels.RecordSaved, EventTypeModels.FFRestart,
                EventTypeModels.Alarm, EventTypeModels.StabilityRestart, EventTypeModels.TrimFailed
            };
            return RecentEventsConfig.Create(Enum.GetValues(typeof(EventTypeModels)).OfType<EventTypeModels>().Except(service).ToArray());
        }
    }
}
