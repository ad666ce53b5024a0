/*
 * Declares a video channel contract keyed by a typed id. It exposes observable streams for name,
 * recordings, heatmap, histogram, analytics, permission, snapshots and player state. Its setters
 * and requests return void, so their effects can only surface through those streams.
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
    public interface IServiceVideoChannel
    {
        Id<ICoreChannelConfigModel> Id { get; }

        IObservable<string> ObserveName { get; }

        IObservable<string> ObserveNewRecording { get; }

        IObservable<string> ObserveRecordingDone { get; }

        IObservable<HeatMapModel> ObserveHeatmap { get; }

        IObservable<HistogramModelData[]> ObserveHistogram { get; }

        IObservable<ResetModel> ObserveAnalyticsResetModel { get; }
        
        IObservable<AnalyticsInfoModel> ObservePresetModel { get; }

        IObservable<AnalyticsModel> ObserveAnalyticsModel { get; }

        IObservable<int> ObserveChanelPermission { get; }

        IObservable<SnapshotModel> ObserveSnapshot { get; }

        IObservable<ChannelStates> ObservePlayerState { get; }
        
        /// <summary>
        /// This is a method returning a stream, alongside the ObserveAnalyticsModel property of the
        /// same element type.
        /// </summary>
        IObservable<AnalyticsModel> ReturnAnalyticsModel();

        IObservable<AnalyticsInfoModel> ReturnPresetModel();

        void SetCredentials(Credentials cred);

        void RequestPresetModel();

        void RequestSnapshot();

        void SetRecentEventTypes(EventTypeModels[] evntTypes);
    }
}
