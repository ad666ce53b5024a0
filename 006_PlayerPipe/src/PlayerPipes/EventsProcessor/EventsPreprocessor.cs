/*
 * Normalizes requested event types before use: a null list becomes an empty array.
 */
using System.Linq;
using Ixnotro.Common.Models;
using UtilsCommon;

namespace Player.Pipe.PlayerPipes.EventsProcessor
{
    internal class EventsPreprocessor
    {
        public static EventTypeModels[] EventTypesCorrect(
            EventTypeModels[] evtypes
            )
        {
            if (evtypes == null)
            {
                return new EventTypeModels[0];
            }

            // A request for SceneReset must also include ObjectActive. For example, [SceneReset]
            // comes back holding both types, while a list that already holds ObjectActive is
            // returned as it is.
            if (evtypes.Any(i => i == EventTypeModels.SceneReset))
            {
                if (evtypes.Any(i => i == EventTypeModels.ObjectActive))
                {
                    return evtypes;
                }

                return evtypes.StartWith(EventTypeModels.ObjectActive)
                    .ToArray();
            }

            return evtypes;
        }
    }
}
