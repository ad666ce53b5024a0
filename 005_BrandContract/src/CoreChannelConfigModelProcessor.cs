using System;
using System.Linq;
using Ixnotro.Common.Models;

namespace BrandContract
{
    public static partial class DefaultProcessors
    {
        public partial class CoreChannelConfigModelProcessor
        {
            /// <summary>
            /// The default brand keeps snapshots for every event type; a new channel's storage
            /// config starts from this list, and the events settings dialog narrows it.
            /// </summary>
            public EventTypeModels[] GetDefaultSnapshots() =>
                Enum.GetValues(typeof(EventTypeModels)).Cast<EventTypeModels>().ToArray();
        }
    }
}
