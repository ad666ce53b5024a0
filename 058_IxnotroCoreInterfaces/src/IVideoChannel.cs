/*
 * Declares the channel contract the engine returns and publishes. It combines plain values read at
 * call time with observable streams for events, snapshots, track map, analytics, player and
 * recording state. Commands return void, so results must be read from the streams.
 */
using Ixnotro.Common.Models;
using Ixnotro.Common.Records;
using Ixnotro.Common.Types;
using Ixnotro.Core.Interfaces.Records;
using Ixnotro.Core.Interfaces.Results;
using System;
using UtilsCommon;

namespace Ixnotro.Core.Interfaces
{
    public interface IVideoChannel
    {
        /// <summary>
        /// These four are plain properties with no change notification, so a caller sees only their
        /// value at the moment of reading.
        /// </summary>
        bool Configured { get; }
        int ChannelsCount { get; }
        Id<ICoreChannelConfigModel> Id { get; }
        DateTime CreationTime { get; }

        IObservable<string> ObserveName { get; }
        IObservable<EventModelsCollection> ObserveEvents { get; }
        IObservable<SnapshotModel> ObserveSnapshot { get; }
        IObservable<SnapshotModel> ObserveTrackMap { get; }
        IObservable<AnalyticsModel> ObserveAnalyticsModel { get; }
        IObservable<ChannelStates> ObservePlayerState { get; }
        IObservable<AnalyticsInfoModel> ObservePresetModel { get; }
        IObservable<PlayerServiceResult.Result> ObserveChannelRequest { get; }
        IObservable<RecordingStatusModel> ObserveRecordingState { get; }
        IObservable<int> ObserveChanelPermission { get; }

        IObservable<string> ObserveDrop { get; }

        void RequestSnapshot();
        void RequestTrackMap();
        void ResetTrackMap();
        /// <summary>
        /// ReturnAnalyticsModel hands back a stream, while RequestAnalyticsModel returns nothing,
        /// so its outcome has to be read from an observable.
        /// </summary>
        IObservable<AnalyticsModel> ReturnAnalyticsModel();
        void RequestAnalyticsModel();
        void SetVideoPipeContext(VideoPipeContext context);
        void RequestChannelSettings(long ownerHandle, SettingsType settingsType);
        void SetWainWindowOn(bool ison);
    }
}
