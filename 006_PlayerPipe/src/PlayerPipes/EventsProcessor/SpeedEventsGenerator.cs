/*
 * Collects start events; AddStart appends the given events after those already held, keeping their
 * order.
 */
using Ixnotro.Common.Models;
using System.Linq;

namespace Player.Pipe.PlayerPipes.EventsProcessor
{
    internal class SpeedEventsGenerator
    {
        EventModel[] _candidates = new EventModel[] { };

        internal void AddStart(EventModel[] startEvents)
        {
            _candidates = _candidates.Concat(startEvents).ToArray();
        }
    }
}
