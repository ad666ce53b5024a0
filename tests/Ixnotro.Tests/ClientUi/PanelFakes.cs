using System;
using System.Collections.Generic;
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading;
using Ixnotro.Common.Models;
using Ixnotro.Common.Types;
using Ixnotro.Core.Interfaces;
using Ixnotro.Core.Interfaces.Records;
using Ixnotro.Core.Interfaces.Results;
using UtilsCommon;

namespace Ixnotro.Tests.ClientUi
{
    /// <summary>
    /// The client engine with a single channel (itself): GetVideoChannel records the id asked for,
    /// RequestChannelSettings records the settings page asked for, Name is the channel's name.
    /// </summary>
    public sealed class FakeClientEngine : ILorvetiaEngine, IVideoChannel
    {
        public readonly List<Id<ICoreChannelConfigModel>> ChannelsAsked = new List<Id<ICoreChannelConfigModel>>();
        public readonly List<(long Owner, SettingsType Type)> SettingsRequested = new List<(long, SettingsType)>();

        public IVideoChannel GetVideoChannel(Id<ICoreChannelConfigModel> channelId)
        {
            ChannelsAsked.Add(channelId);
            return this;
        }

        public void RequestChannelSettings(long ownerHandle, SettingsType settingsType) => SettingsRequested.Add((ownerHandle, settingsType));

        // ILorvetiaEngine
        public IObservable<GlobalConfigIpc> ObserveGlobalConfig => Observable.Never<GlobalConfigIpc>();
        public IObservable<GlobalConfigIpc> ObserveUiConfig => Observable.Never<GlobalConfigIpc>();
        public IObservable<bool> ObserveRequestUiConfig => Observable.Never<bool>();
        public IObservable<GlobalConfigIpc> GetGlobalConfig() => Observable.Never<GlobalConfigIpc>();
        public IObservable<IVideoChannel[]> ObserveCollectionChanged => Observable.Return(new IVideoChannel[] { this });
        public void CreateNewChannel(CoreChannelConfigModelIpc model) { }
        public void SetChannelCredentials(Id<ICoreChannelConfigModel> id, Credentials cred) { }
        public void DeleteVideoChannel(string id, bool removeMedia) { }
        public void SetGlobalStoragePathes(string snapPath, string recPath) { }
        public IObservable<Unit> ObserveInitialized => Observable.Return(Unit.Default);
        public IObservable<bool> ObserveIsOnline => Observable.Return(true);
        public IObservable<string[]> ObserveWebCameras => Observable.Never<string[]>();
        public void SetGlobalConfig(GlobalConfigIpc c) { }
        public void SetUiConfig(UiConfigIpc c) { }
        public void RequestInitialize() { }
        public void SetRecentEventsTypes(EventTypeModels[] eventTypes) { }
        public void PingUi() { }

        // IVideoChannel
        public bool Configured => true;
        public int ChannelsCount => 1;
        public Id<ICoreChannelConfigModel> Id { get; } = Id<ICoreChannelConfigModel>.NewId("c1");
        public DateTime CreationTime { get; } = DateTime.UtcNow;
        public readonly BehaviorSubject<string> Name = new BehaviorSubject<string>("Cam 1");
        public IObservable<string> ObserveName => Name;
        public IObservable<EventModelsCollection> ObserveEvents => Observable.Never<EventModelsCollection>();
        public IObservable<SnapshotModel> ObserveSnapshot => Observable.Never<SnapshotModel>();
        public IObservable<SnapshotModel> ObserveTrackMap => Observable.Never<SnapshotModel>();
        public IObservable<AnalyticsModel> ObserveAnalyticsModel => Observable.Never<AnalyticsModel>();
        public IObservable<ChannelStates> ObservePlayerState => Observable.Never<ChannelStates>();
        public IObservable<AnalyticsInfoModel> ObservePresetModel => Observable.Never<AnalyticsInfoModel>();
        public IObservable<PlayerServiceResult.Result> ObserveChannelRequest => Observable.Never<PlayerServiceResult.Result>();
        public IObservable<RecordingStatusModel> ObserveRecordingState => Observable.Never<RecordingStatusModel>();
        public IObservable<int> ObserveChanelPermission => Observable.Return(0);
        public IObservable<string> ObserveDrop => Observable.Never<string>();
        public void RequestSnapshot() { }
        public void RequestTrackMap() { }
        public void ResetTrackMap() { }
        public IObservable<AnalyticsModel> ReturnAnalyticsModel() => Observable.Never<AnalyticsModel>();
        public void RequestAnalyticsModel() { }
        public void SetVideoPipeContext(VideoPipeContext context) { }
        public void SetWainWindowOn(bool ison) { }
    }

    /// <summary>Runs posted work at once, as the UI thread would later; Run sets it for one block.</summary>
    public sealed class InlineContext : SynchronizationContext
    {
        public override void Post(SendOrPostCallback d, object state) => d(state);

        public static void Run(Action block)
        {
            var context = Current;
            SetSynchronizationContext(new InlineContext());
            try
            {
                block();
            }
            finally
            {
                SetSynchronizationContext(context);
            }
        }
    }
}
