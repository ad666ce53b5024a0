/*
 * Holds the display values of one stored event, copied once from a StorageEventModel in the
 * constructor. It also carries the snapshot directory and channel name streams, passed through
 * unchanged for binding.
 */
using System;
using Ixnotro.Common.Models;
using Ixnotro.Storage.Interfaces.Types;

namespace Ixnotro.Storage.Ui.Statistics.ViewModels.DBEventsViewModels
{
    public class EventViewModel 
    {
        public IObservable<string> DataDir { get; }

        public int Id { get; }

        public EventTypeModels EventType { get; }

        public DateTime Time { get; }

        public string RuleName { get; }

        public int ModuleId { get; }

        public Guid ChannelGuid { get; }

        public Guid RuleGuid { get; }

        public string SnapshotName { get; }

        public OriginsModels Origin { get; }

        public string RecordingName { get; }

        public IObservable<string> ObserveChannelName { get; }

        public EventViewModel(
            StorageEventModel model,
            IObservable<string> snapshotDir,
            IObservable<string> channelName 
            )
        {

            ObserveChannelName = channelName;

            DataDir = snapshotDir;
            // Snapshot and Rule may be null; in that case the null-conditional reads leave
            // SnapshotName and RecordingName null.
            var snapshotFileName = model.Snapshot?.FileName;

            Id = model.ObjectNumber;
            EventType = model.EventType;
            // ToLocalTime leaves a Local time as it is and treats an Unspecified time as UTC.
            Time = model.EventTime.ToLocalTime();
            SnapshotName = snapshotFileName;
            Origin = model.Origin;
            RecordingName = model.Rule?.Name;
        }
    }
}
