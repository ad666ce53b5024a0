using System;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using Ixnotro.Common.Models;
using Ixnotro.Common.Records;
using Ixnotro.Common.Types;
using Ixnotro.Core.Interfaces;
using Ixnotro.Core.Interfaces.Records;
using Ixnotro.Core.Interfaces.Results;
using Player.Interfaces;
using UtilsCommon;

namespace Ixnotro.Tests.Fakes
{
    /// <summary>
    /// A channel as the engine hands it to storage and cloud: events, live snapshots, histograms and
    /// heatmaps are pushed by the test through the public subjects; the id is a fresh Guid string.
    /// </summary>
    public sealed class FakeVideoChannel : IVideoChannel, IServiceVideoChannel
    {
        public FakeVideoChannel(AnalyticsModel analytics = null)
        {
            Id = Id<ICoreChannelConfigModel>.NewId(Guid.NewGuid().ToString());
            Analytics = analytics ?? new AnalyticsModel();
        }

        public Id<ICoreChannelConfigModel> Id { get; }
        public AnalyticsModel Analytics { get; }
        public byte[] LiveSnapshot { get; } = { 0xFF, 0xD8, 0x4C, 0x49, 0x56, 0x45 };

        public readonly Subject<EventModelsCollection> Events = new Subject<EventModelsCollection>();
        public readonly Subject<SnapshotModel> Snapshots = new Subject<SnapshotModel>();
        public readonly Subject<HistogramModelData[]> Histograms = new Subject<HistogramModelData[]>();
        public readonly Subject<HeatMapModel> Heatmaps = new Subject<HeatMapModel>();

        public bool Configured => true;
        public int ChannelsCount => 1;
        public DateTime CreationTime { get; } = DateTime.UtcNow;
        public IObservable<string> ObserveName => Observable.Return("Cam 1");
        public IObservable<EventModelsCollection> ObserveEvents => Events;
        public IObservable<SnapshotModel> ObserveSnapshot => Snapshots;
        public IObservable<HistogramModelData[]> ObserveHistogram => Histograms;
        public IObservable<HeatMapModel> ObserveHeatmap => Heatmaps;
        public IObservable<int> ObserveChanelPermission { get; } = new BehaviorSubject<int>(int.MaxValue);
        public IObservable<ChannelStates> ObservePlayerState =>
            Observable.Return(new ChannelStates(Id, new ChannelState(EVideoState.Normal)));
        public IObservable<AnalyticsModel> ReturnAnalyticsModel() => Observable.Return(Analytics);

        /// <summary>As the player does: a live snapshot request answers on ObserveSnapshot.</summary>
        public void RequestSnapshot() => Snapshots.OnNext(new SnapshotModel(new Guid(Id.Value), LiveSnapshot));

        public IObservable<SnapshotModel> ObserveTrackMap => Observable.Never<SnapshotModel>();
        public IObservable<AnalyticsModel> ObserveAnalyticsModel => Observable.Never<AnalyticsModel>();
        public IObservable<AnalyticsInfoModel> ObservePresetModel => Observable.Never<AnalyticsInfoModel>();
        public IObservable<PlayerServiceResult.Result> ObserveChannelRequest => Observable.Never<PlayerServiceResult.Result>();
        public IObservable<RecordingStatusModel> ObserveRecordingState => Observable.Never<RecordingStatusModel>();
        public IObservable<string> ObserveDrop => Observable.Never<string>();
        public IObservable<string> ObserveNewRecording => Observable.Never<string>();
        public IObservable<string> ObserveRecordingDone => Observable.Never<string>();
        public IObservable<ResetModel> ObserveAnalyticsResetModel => Observable.Never<ResetModel>();
        public IObservable<AnalyticsInfoModel> ReturnPresetModel() => Observable.Never<AnalyticsInfoModel>();
        public void RequestTrackMap() { }
        public void ResetTrackMap() { }
        public void RequestAnalyticsModel() { }
        public void RequestPresetModel() { }
        public void SetVideoPipeContext(VideoPipeContext context) { }
        public void RequestChannelSettings(long ownerHandle, SettingsType settingsType) { }
        public void SetWainWindowOn(bool ison) { }
        public void SetCredentials(Credentials cred) { }
        public void SetRecentEventTypes(EventTypeModels[] evntTypes) { }
    }
}
