/*
 * Shape in which the recent-events settings are stored: an outer object whose Conf1 holds the list
 * of event types. Create wraps an array into that shape, and GetValid hands back Conf1 as it is,
 * which may be null.
 */
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using Ixnotro.Common.Models;
using Ixnotro.Common.Ui.Configs;
using UtilsCommon;
using UtilsDisposables;

namespace PanelRecentEvents.Config
{
    public class RecentEventsConfig
    {
        public Config Conf1 { get; set; }

        // visible for test
        internal static Config GetValid(RecentEventsConfig conf) =>
            conf.Conf1;

        /// <summary>
        /// Stores the given array by reference without copying, so a null argument leaves
        /// EventTypes null.
        /// </summary>
        public static RecentEventsConfig Create(EventTypeModels[] eventTypes)
        {
            return new RecentEventsConfig
            {
                Conf1 = new Config
                {
                    EventTypes = eventTypes
                }
            };
        }

        public class Config
        {
            public EventTypeModels[] EventTypes { get; set; }
        }
    }
}
