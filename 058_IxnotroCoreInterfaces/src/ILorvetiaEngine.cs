/*
 * Declares three interfaces around an engine that holds video channels and configuration.
 * ILorvetiaService hands out that engine and a notification service. IServiceLorvetiaEngine shares
 * the two channel and initialization streams and adds setters for permissions, password and
 * location. State reaches callers as IObservable streams, while setters and requests return void,
 * so any outcome they cause can only come back through those streams.
 */
using Ixnotro.Common.Models;
using Ixnotro.Common.Types;
using NotificationService.Contract;
using System;
using System.Reactive;
using Utils = UtilsCommon;

namespace Ixnotro.Core.Interfaces
{
    public interface ILorvetiaEngine
    {
        #region Config
        IObservable<GlobalConfigIpc> ObserveGlobalConfig { get; }
        IObservable<GlobalConfigIpc> ObserveUiConfig { get; }
        IObservable<bool> ObserveRequestUiConfig { get; }
        /// <summary>
        /// Unlike ObserveGlobalConfig, this is a method returning a stream, so callers must
        /// subscribe to read the configuration.
        /// </summary>
        IObservable<GlobalConfigIpc> GetGlobalConfig();

        #endregion
        #region Video Channels

        IObservable<IVideoChannel[]> ObserveCollectionChanged { get; }
        void CreateNewChannel(CoreChannelConfigModelIpc model);
        void SetChannelCredentials(Utils.Id<ICoreChannelConfigModel> id, Credentials cred);
        /// <summary>
        /// The id is a plain string here, while the other channel methods take a typed Utils.Id.
        /// </summary>
        void DeleteVideoChannel(string id, bool removeMedia);
        void SetGlobalStoragePathes(string snapPath, string recPath);
        IVideoChannel GetVideoChannel(Utils.Id<ICoreChannelConfigModel> channelId);

        #endregion

        IObservable<Unit> ObserveInitialized { get; }
        IObservable<bool> ObserveIsOnline { get; }
        IObservable<string[]> ObserveWebCameras { get; }
        void SetGlobalConfig(GlobalConfigIpc c);
        void SetUiConfig(UiConfigIpc c);
        void RequestInitialize();
        void SetRecentEventsTypes(EventTypeModels[] eventTypes);
        void PingUi();
    }

    public interface ILorvetiaService
    {
        INotificationService GetNotifyService();
        ILorvetiaEngine GetEngine();

        IObservable<uint> ObserveUiPassword { get; }
        IObservable<uint> ObserveLocationPermissions { get; }
        void RequestUiPassword();
    }

    public interface IServiceLorvetiaEngine
    {
        IObservable<IVideoChannel[]> ObserveCollectionChanged { get; }
        IObservable<Unit> ObserveInitialized { get; }

        void SetPermissions(Ixnotro.Common.Records.StringValueRecord<int>[] p);
        void SetLocationPermissions(uint p);
        void SetUiPassword(uint i);
        void SetLocationName(string i);
        void LogOut();
    }
}
