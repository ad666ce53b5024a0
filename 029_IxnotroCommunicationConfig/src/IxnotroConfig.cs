/*
 * Holds the communication config's event-type lists inside one nested Config object. Create fills
 * only ApprovedEventTypes, and GetValid returns that nested object as it is.
 */
using Ixnotro.Common.Models;

namespace Ixnotro.Communication.Config
{
    public class IxnotroConfig
    {
        public Config Conf0 { get; set; }

        internal static Config GetValid(IxnotroConfig conf)
        {
            return conf.Conf0;
        }

        public static IxnotroConfig Create(EventTypeModels[] approvedEventsTypes)
        {
            return new IxnotroConfig { Conf0 = new Config { ApprovedEventTypes = approvedEventsTypes } };
        }

        public class Config
        {
            public EventTypeModels[] RestrictedEventTypes { get; set; }

            public EventTypeModels[] ApprovedEventTypes { get; set; }
        }
    }
}
