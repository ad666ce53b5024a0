/*
 * Collects analytics events into a batch named after the UTC time it started; TakeAll returns that
 * name with the events and empties the buffer, so the next Arm begins a new batch.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Ixnotro.Common.Types;

namespace Ixnotro.Storage.FileStorage
{
    internal class StorageClutch
    {
        public DateTime SnapTime { get; private set; } = DateTime.UtcNow;

        public IReadOnlyList<AnalyticsEvent> Events => _events;
        private readonly List<AnalyticsEvent> _events = new List<AnalyticsEvent>();

        private string SnapName { get; set; }

        public bool Armed => _events.Any();

        public KeyValuePair<string, AnalyticsEvent[]> TakeAll()
        {
            // Copied before Clear, so the returned array still holds the events after the buffer
            // is reset.
            var snapshot = _events.ToArray();
            var snapName = SnapName;
            SnapName = "";
            _events.Clear();
            return new KeyValuePair<string, AnalyticsEvent[]>(snapName, snapshot);
        }

        public string Arm(IReadOnlyList<AnalyticsEvent> events)
        {
            // Only an empty buffer gets a new name; later calls join the open batch and keep its
            // name.
            if (_events.Count == 0)
            {
                SnapTime= DateTime.UtcNow;
                // A 17-digit UTC stamp from year to millisecond, zero-padded so names sort by
                // time.
                SnapName = $"{SnapTime.Year:D4}{SnapTime.Month:D2}{SnapTime.Day:D2}{SnapTime.Hour:D2}{SnapTime.Minute:D2}{SnapTime.Second:D2}{SnapTime.Millisecond:D3}";
            }
            _events.AddRange(events);
            return SnapName;
        }
    }
}
