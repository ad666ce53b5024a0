/*
 * Immutable input for an event export: channel name, events, snapshot directory and a From–To
 * range. The constructor takes snapshotDir before from and to, an order that differs from the
 * property listing, so take care with positional arguments.
 */
using System;
using Ixnotro.Storage.Interfaces.Types;

namespace Ixnotro.Storage.Ui.Statistics.ViewModels.Models
{
    public class ExportEventsModel
    {
        public string ChannelName { get; }

        public StorageEventModel[] Events { get; }

        public DateTime From { get; }

        public DateTime To { get; }

        public string SnapshotDir { get; }

        public ExportEventsModel(string channelName, StorageEventModel[] events, string snapshotDir, 
            DateTime from, DateTime to)
        {
            SnapshotDir = snapshotDir;
            From = from;
            To = to;
            ChannelName = channelName;
            Events = events;
        }
    }
}
