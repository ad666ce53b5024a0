/*
 * Turns a video device picked in the devices panel into a channel configuration for the engine.
 * For ONVIF devices, AddOnvifChannel runs a dialog presenter on the injected scheduler, and each
 * profile the dialog yields goes through CreateOnvifConfigModel before the engine is asked to
 * create a channel. CreateConfigModel builds the same kind of config for other devices, with
 * CreatePlaybackModel choosing the playback config by camera type. Both builders give each channel
 * a fresh GUID, turn analytics on, and mark it offline and unconfigured. A static ResourceManager
 * merges the assembly's General.xaml dictionary into the application resources once, on first use.
 */
using System;
using Ixnotro.Core.Interfaces;
using System.Linq;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Windows;
using Ixnotro.Common;
using Ixnotro.Common.Configs;
using Ixnotro.Common.Types;
using Ixnotro.Common.Ui;
using Ixnotro.Common.Ui.Control;
using Ixnotro.Common.Ui.Control.Dialogs;
using Ixnotro.Common.Ui.Interfaces;
using Ixnotro.Common.Utils;
using Ixnotro.Common.Utils.DevicesManagement;
using DiscoveryManagerContract;
using Loggers;
using PanelDevices.AddCameraWizard;
using PanelDevices.AddOnvifChannelDialog;
using PanelDevices.Config;
using PanelDevices.Results;
using PanelDevices.ViewModels;
using PanelDevices.Views.Controls;
using UtilsCommon;
using UtilsDisposables;
using Application = System.Windows.Application;
using OnvifChannelDialogPresenter = PanelDevices.AddOnvifChannelDialog.OnvifChannelDialogPresenter;
using PanelDevicesViewModels = PanelDevices.ViewModels.PanelDevicesViewModels;


namespace PanelDevices
{
    public partial class PanelDevicesPresenter
    {
        /// <summary>
        /// Receives the CreateNewChannel call for each profile confirmed in the ONVIF dialog.
        /// </summary>
        private readonly ILorvetiaEngine _engine;
        private readonly IObservable<bool> _observeChannelsManagementPermission;
        /// <summary>
        /// Passed to every OnvifChannelDialogPresenter this class creates.
        /// </summary>
        private readonly IScheduler _ctx;
        private readonly WebCamManager _webManager;


        private void Match(Unit dummy)
        {

        }

        public PanelDevicesPresenter(ILorvetiaEngine engine, IObservable<bool>    observeChannelsManagementPermission,
            IScheduler ctx)
        {
            _engine = engine;
            _observeChannelsManagementPermission = observeChannelsManagementPermission;
            _ctx = ctx;
            _webManager = new WebCamManager();
        }


        /// <summary>
        /// Each dialog result maps to SkipReturn, whether it carries a profile or not. A profile
        /// result also creates a channel as a side effect, so the returned stream reports no
        /// channel details to the caller.
        /// </summary>
        private IObservable<PanelResults.Result> AddOnvifChannel(VideoDeviceModel dev, IContentPresenter pres, int noSignalTimeout, IObservable<Unit> obsClose)
        {
            // A new dialog presenter is made on every call, so no dialog state carries over. The
            // extra handler given to Select passes what it receives to LoggerEx.Log.
            return new OnvifChannelDialogPresenter(_ctx).Start(pres, dev, obsClose).Select(it =>
                it.Match(_ => PanelResults.Result.SkipReturn(), prof =>
                {

                    var model = CreateOnvifConfigModel(prof, dev, noSignalTimeout);
                    _engine.CreateNewChannel(model);

                    return PanelResults.Result.SkipReturn();
                }), e => LoggerEx.Log(e));
        }

        /// <summary>
        /// Only playback Uris come from the device's own playback model. Profile and source tokens
        /// plus credentials come from the chosen ONVIF profile info.
        /// </summary>
        private CoreChannelConfigModelIpc CreateOnvifConfigModel(OnvifDeviceInfoModel info, VideoDeviceModel dev, int noSignalTimeout)
        {
            var guid = Guid.NewGuid().ToString();
            // The as cast gives null when the playback model is not an OnvifPlaybackModel. The
            // config then gets an empty Uris array rather than failing here.
            var playback = dev.PlaybackModel as OnvifPlaybackModel;
           
            // Resolution, format and hardware flag are fixed values; only Uris, the tokens,
            // credentials, stream type and timeout vary per call.
            var playbackConfig = new OnvifPlaybackConfigIpc
            {
                Uris = playback?.Uris ?? new string[]{},
                ProfileToken = info.Profile.Token,
                SourceToken = info.Profile.SourceToken,
                Credential = info.Credentials,
                ReducedResolution = Resolutions.HighResolution,
                StreamType = dev.StreamType,
                StreamFormat = StreamFormates.Auto,
                IsHardWare = true,
                NoSignalTimeout = noSignalTimeout,
            };

            AnalyticsConfigModelIpc analytics = new AnalyticsConfigModelIpc()
            {
                EnableAnalytics = true,

            };

            // dev.PlaybackModel is dereferenced for CameraTypes, so a null playback model throws
            // here even though the earlier as-cast tolerated it. Permissions sets only bit 25,
            // which is 33554432.
            return new CoreChannelConfigModelIpc()
            {
                Id = guid,
                Name = dev.Name,
                Online = false,
                CreateTime = DateTime.UtcNow,
                CameraTypes = dev.PlaybackModel.CameraType,
                Playback = playbackConfig,
                Analytics = analytics,
                Permissions = 1 << 25,
                NoRestart = false,
                Configured = false

            };
        }



        /// <summary>
        /// Matches CreateOnvifConfigModel field for field except Playback, which comes from
        /// CreatePlaybackModel. A new GUID is drawn per call, so repeated calls give distinct
        /// channel ids.
        /// </summary>
        private CoreChannelConfigModelIpc CreateConfigModel(VideoDeviceModel dev, int noSignalTimeout)
        {
            var guid = Guid.NewGuid().ToString();
            var playback = CreatePlaybackModel(dev, noSignalTimeout);
            AnalyticsConfigModelIpc analytics = new AnalyticsConfigModelIpc()
            {
                EnableAnalytics = true,

            };

            return new CoreChannelConfigModelIpc()
            {
                Id = guid,
                Name = dev.Name,
                Online = false,
                CreateTime = DateTime.UtcNow,
                CameraTypes = dev.PlaybackModel.CameraType,
                Playback = playback,
                Analytics = analytics,
                Permissions = 1 << 25,
                NoRestart = false,
                Configured = false

            };
        }


        private PlaybackConfigModelIpc CreatePlaybackModel(VideoDeviceModel dev, int noSignalTimeout)
        {
            // The direct casts below throw InvalidCastException if the playback model's runtime
            // type does not match its CameraType.
            switch (dev.PlaybackModel.CameraType)
            {
                case CameraTypes.ManualPattern:
                    
                    var patternData = (ManualPatternPlaybackModel) dev.PlaybackModel;
                    var dataIpc = new PatternDataIpc()
                    {
                        Channel = patternData.PatternData.Channel,
                        Height = patternData.PatternData.Height,
                        Width = patternData.PatternData.Width,
                        Prefix = patternData.PatternData.Prefix,
                        IpAddr = patternData.PatternData.IpAddr,
                        Port = patternData.PatternData.Port,
                        Uri = patternData.PatternData.Uri
                    };
                    // Unlike the other branches, this config also sets FramesToSkip, to zero.
                    return new ManualPatternPlaybackConfigIpc()
                    {
                        Data = dataIpc,
                        Credential = patternData.Credentials,
                        ReducedResolution = Resolutions.HighResolution,
                        StreamType = dev.StreamType,
                        StreamFormat = StreamFormates.Auto,
                        IsHardWare = true,
                        NoSignalTimeout = noSignalTimeout,
                        FramesToSkip = 0
                };
                    
                case CameraTypes.Webcam:
                    // A null SelectedResolution gives default width and height instead of
                    // throwing. StreamType and StreamFormat are not set in this branch.
                    var webdata = (WebPlaybackModel) dev.PlaybackModel;
                    var webConfig = new WebCamPlaybackConfigIpc
                    {
                        SelectedWidth = webdata.SelectedResolution?.Width ?? default,
                        SelectedHeight = webdata.SelectedResolution?.Height ?? default,
                        Address = webdata.Address,                      
                        Credential = webdata.Credentials,
                        ReducedResolution = Resolutions.HighResolution,
                        IsHardWare = true,
                        NoSignalTimeout = noSignalTimeout,
                    };
                    return webConfig;

                default:

                    // Every camera type other than ManualPattern and Webcam, ONVIF included, is
                    // cast to ManualPlaybackModel here.
                    var playback = (ManualPlaybackModel) dev.PlaybackModel;

                    return new ManualPlaybackConfigIpc
                    {
                        StreamUri = playback.StreamUri,
                        Credential = playback.Credentials,
                        ReducedResolution = Resolutions.HighResolution,
                        StreamType = dev.StreamType,
                        StreamFormat = StreamFormates.Auto,
                        IsHardWare = true,
                        NoSignalTimeout = noSignalTimeout

                    };
            }
        }
    }

    /// <summary>
    /// The static constructor runs once per application domain, on the first access to this class.
    /// </summary>
    public static class ResourceManager
    {
        static ResourceManager()
        {
            var generalDictionaryUri = new Uri("pack://application:,,," + "/" + typeof(PanelDevicesPresenter).Assembly.GetName().Name +
                                                ";component/General.xaml");

            var dictionary = new ResourceDictionary { Source = generalDictionaryUri };
            // Needs a running WPF Application; if Application.Current is null, this throws and the
            // type fails to initialize.
            Application.Current.Resources.MergedDictionaries.Add(dictionary);
        }

        /// <summary>
        /// Empty on purpose in effect: calling it is enough to trigger the static constructor and
        /// the dictionary merge.
        /// </summary>
        public static void InitResource()
        {
        }
    }
}
