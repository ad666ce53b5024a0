/*
 * Keeps a shared device list in step with three live sources (ONVIF discovery, webcams and manual
 * device configs) and turns the panel's commands into one stream of Result values. Start only
 * composes observables. When the returned stream is subscribed, each emission of a source adds and
 * removes rows by key. Each command subject maps to one Result case. Everything is merged, so the
 * list is only updated while the caller holds a subscription, and the panel UI config manager is
 * disposed when that stream ends or is unsubscribed.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading;
using System.Windows;
using Ixnotro.Common.Types;
using Ixnotro.Common.Utils.DevicesManagement;
using DiscoveryManagerContract;
using Loggers;
using PanelDevices.Config;
using static PanelDevices.Results.PanelDevicesViewModels;
using UtilsCommon;
using UtilsDisposables;
using UtilsWpf;

namespace PanelDevices.ViewModels
{
    /// <summary>
    /// Derives from DependencyObject so Permitted and LoadingConfigs can back WPF bindings. Every
    /// command is a subject, so view button presses become events that Start maps to results.
    /// </summary>
    internal class PanelDevicesViewModels : DependencyObject
    {
        public static readonly DependencyProperty PermittedProperty = PropDpEx.Register("Permitted");
        public static readonly DependencyProperty LoadingConfigsProperty = PropDpEx.Register("LoadingConfigs");
        
        /// <summary>
        /// All three update branches in Start share this list. Each selects only rows of its own
        /// kind, so one source's update does not drop another source's rows.
        /// </summary>
        public ObservableCollection<VideoDeviceViewModel> Devices { get; } =
            new ObservableCollection<VideoDeviceViewModel>();

        public IObservableCommand<object> OpenWizardCommand { get; } = new SubjectCommand<object>();
        public IObservableCommand<VideoDeviceModel> AddChannelCommand { get; } = new SubjectCommand<VideoDeviceModel>();
        public IObservableCommand<object> RefreshCommand { get; } = new SubjectCommand<object>();
        public IObservableCommand<VideoDeviceModel> RemoveCommand { get; } = new SubjectCommand<VideoDeviceModel>();
        public IObservableCommand<object> SetVisibleCommand { get; } = new SubjectCommand<object>();
        public IObservableCommand<object> OpenResolutionTipsCommand { get; } = new SubjectCommand<object>();
        public IObservableCommand<object> OpenNotWorkingTipsCommand { get; } = new SubjectCommand<object>();

        /// <summary>
        /// Start writes this from each value of the permission stream.
        /// </summary>
        public bool Permitted
        {
            get => (bool) GetValue(PermittedProperty);
            set => SetValue(PermittedProperty, value);
        }

        public bool LoadingConfigs
        {
            get => (bool) GetValue(LoadingConfigsProperty);
            set => SetValue(LoadingConfigsProperty, value);
        }

        public IObservable<Result> Start(
            IObservable<ManualDeviceConfigModel[]> observeManualDevices,
            IObservable<WebCamInfo[]> observeWebCams,
            IObservable<IOnvifNode[]> observeOnvif,
            IObservable<bool> observePermitted)
        {
            // Holds what this Start call must release. FinallySafe disposes it at the end, which
            // also releases the config manager added to it.
            var track = new CompositeTrack();
            // Only the SetVisible branch uses this, to clear the panel's collapsed flag.
            var mngr = track.AddNew(DevicePanelUiConfigManager.Get());
            
            // Mirrors each permission value into Permitted and emits a skip result, so the caller
            // gets no action from it.
            var observeResult = observePermitted
                .Select(i =>
                {
                    Permitted = i;
                    string.Format("Permitted : {0}", i).Log();
                    return Result.SkipReturn();
                }, e => e.Log());

            // Keeps only discovered ONVIF rows in step with the latest discovery set. Rows are
            // matched by endpoint reference, because each row gets a fresh Guid and the Id would
            // not survive a rebuild; manual ONVIF rows, which have no endpoint, stay out of it.
            var onvifChanged = observeOnvif
                .DoSafe(it =>
                {
                    // Rows come from this list and candidates from the discovery array. ToAdd
                    // yields discovery nodes to turn into new rows, and ToRemove yields existing
                    // rows to drop.
                    var onvifUpdateInfo = Devices.Where(i => i.CameraType == CameraTypes.Onvif && i.EndpointReverence != String.Empty)
                        .UpdateJoin(it, d => d.EndpointReverence, i => i.EndpointReference);

                    onvifUpdateInfo.ToAdd.ForEach(i =>
                    {
                        // A new Guid is made on every add, so a node that leaves discovery and
                        // comes back gets a row with a different Id.
                        var id = Guid.NewGuid();
                        var streamType = StreamTypes.Auto;
                        var playbackModel = CreateOnvifPlaybackModel(i.Name, i.IpAddresses);

                        // Discovered devices carry DateTime.MinValue as creation time. Manual rows
                        // take the config's CreationTime instead.
                        var videoDeviceModel =
                            new VideoDeviceModel(id, DateTime.MinValue, streamType, i.Name, playbackModel);
                        var videoDeviceViewModel =
                            new VideoDeviceViewModel(i.EndpointReference, videoDeviceModel, AddChannelCommand,
                                RemoveCommand);
                        Devices.Add(videoDeviceViewModel);
                    }, e => e.Log());

                    onvifUpdateInfo.ToRemove.ForEach(i =>
                    {
                        // Removal matches on endpoint, not on the instance. Webcam and manual rows
                        // have an empty endpoint and cannot match a discovered one here.
                        Devices.Remove(d => d.EndpointReverence == i.EndpointReverence);
                    }, e => e.Log());
                }, e => e.Log());

            var webCamChanged = observeWebCams
                .DoSafe(it =>
                {
                    // Webcam rows are keyed by their Uri against each webcam's Address. ToArray
                    // fixes the set of rows before the list is changed below.
                    var webCamUpdateInfo = Devices.Where(i => i.CameraType == CameraTypes.Webcam)
                        .ToArray()
                        .UpdateJoin(it, i => i.Uri, i => i.Address);

                    webCamUpdateInfo.ToAdd.ForEach(i =>
                    {
                        var id = Guid.NewGuid();
                        var streamType = StreamTypes.Auto;
                        var playbackModel = CreateWebCamPlaybackModel(i);
                        var videoDeviceModel =
                            new VideoDeviceModel(id, DateTime.MinValue, streamType, i.Name, playbackModel);
                        // An empty endpoint keeps webcam rows out of the ONVIF branch's endpoint
                        // match and out of the remove filter.
                        var videoDeviceViewModel = new VideoDeviceViewModel(String.Empty, videoDeviceModel,
                            AddChannelCommand, RemoveCommand);
                        Devices.Add(videoDeviceViewModel);
                    }, e => e.Log());

                    webCamUpdateInfo.ToRemove.ForEach(i =>
                    {
                        Devices.Remove(i);
                    }, e => e.Log());
                }, e => e.Log());

            // Manual rows of all three network kinds are matched by their configured Id, so edits
            // to a config keep the same row. A manual ONVIF row has an ONVIF playback model, so it
            // is told from a discovered one by its empty endpoint.
            var ManualChanged = observeManualDevices
                .DoSafe(it =>
                {
                    var manualDeviceInfo = Devices.Where(i =>
                            i.CameraType == CameraTypes.Manual ||
                            i.CameraType == CameraTypes.ManualPattern ||
                            i.CameraType == CameraTypes.ManualOnvif ||
                            i.CameraType == CameraTypes.Onvif && i.EndpointReverence == String.Empty)
                        .ToArray()
                        .UpdateJoin(it, i => i.Id, i => i.Id);

                    manualDeviceInfo.ToAdd.ForEach(i =>
                        {
                            // The row keeps the config's Id. The join and the remove result both
                            // rely on it to find the config again.
                            var id = i.Id;
                            var streamType = StreamTypes.Auto;
                            // The static type of i is the base config model, so this binds to the
                            // dynamic overload, which picks the concrete overload at run time.
                            var playbackModel = CreatePlaybackModel(i);
                            var videoDeviceModel =
                                new VideoDeviceModel(id, i.CreationTime, streamType, i.DeviceName, playbackModel);
                            var videoDeviceViewModel = new VideoDeviceViewModel(String.Empty, videoDeviceModel,
                                AddChannelCommand, RemoveCommand);
                            Devices.Add(videoDeviceViewModel);
                        }, e => e.Log());

                    manualDeviceInfo.ToRemove
                        .ForEach(i =>
                        {
                            Devices.Remove(i);
                        }, e => e.Log());
                }, e => e.Log());

            // Only manual rows produce a remove result carrying their Id. Discovered ONVIF rows
            // and webcams map to a skip. An Onvif row counts as manual when the row holding this
            // exact model has an empty endpoint, as for an ONVIF config entered by hand.
            var onRemove = RemoveCommand
                .Select(it => it.CameraType == CameraTypes.ManualOnvif ||
                              it.CameraType == CameraTypes.Manual ||
                              it.CameraType == CameraTypes.ManualPattern ||
                              it.CameraType == CameraTypes.Onvif && Devices.Any(d => d.Model == it && d.EndpointReverence == String.Empty)
                    ? Result.ReturnWithRemoveDevice(it.Id)
                    : Result.SkipReturn(), e => e.Log());

            // Showing the panel clears the stored collapsed flag. The branch itself yields only a
            // skip.
            var onSetVisible = SetVisibleCommand.DoSafe(a => mngr.SetCollapsed(false), l => l.Log());
            // Captures the context of the thread that calls Start, so Start must run where
            // SynchronizationContext.Current is set, such as the WPF UI thread. With none, the
            // scheduler's constructor throws.
            var dispatcher = new SynchronizationContextScheduler(SynchronizationContext.Current);
            // The side-effect branches are mapped to skip results so they ride in the merge and
            // are subscribed and unsubscribed with the command branches. Refresh fires only after
            // 500 ms with no new press: presses at 0, 200 and 400 ms yield one refresh at about
            // 900 ms. Throttle emits off the UI thread, so that refresh is then delivered on the
            // captured context.
            return Result.Merge(
                    observeResult, //permission status
                    OpenResolutionTipsCommand.Select(_ =>
                        Result.ReturnWithOpenResolutionPopup(Unit.Default)), //open resolution dialog tips
                    OpenNotWorkingTipsCommand.Select(_ =>
                        Result.ReturnWithOpenNotWorkingPopup(Unit.Default)), //open not working dialog tips
                    AddChannelCommand.Select(Result.ReturnWithAddChannel), //add channel data from button
                    RefreshCommand.Throttle(TimeSpan.FromMilliseconds(500)).ObserveOnSafe(dispatcher).Select(_ =>
                        Result.ReturnWithRefresh(Unit.Default)), //refresh command
                    onRemove, //button "remove" was pressed event
                    onvifChanged.Select(_ => Result.SkipReturn()), //onvif device recive data event
                    onSetVisible.Select(_ => Result.SkipReturn()),
                    webCamChanged.Select(_ => Result.SkipReturn()), //webcam data event
                    ManualChanged.Select(_ => Result.SkipReturn()), // Device manager config event
                    OpenWizardCommand.Select(_ => Result.ReturnWithOpenAddManual(Unit.Default)) //wizard open command
                )
                .FinallySafe(track.Dispose, e => e.Log());
        }

        /// <summary>
        /// Picks the available resolution nearest to 480p and uses empty credentials.
        /// </summary>
        private PlaybackModel CreateWebCamPlaybackModel(WebCamInfo inf)
        {
            var resolution = Resolution.NearestTo480p(inf.AvailableResolutions);
            return new WebPlaybackModel(inf.Address, resolution, new Credentials
                {
                    UserName = "",
                    Password = ""
                }
            );
        }

        /// <summary>
        /// Keeps every address reported for the node and starts with empty credentials. Only manual
        /// ONVIF configs supply a user name and password.
        /// </summary>
        private PlaybackModel CreateOnvifPlaybackModel(string name, string[] uris)
        {
            return new OnvifPlaybackModel(uris, name, new Credentials
            {
                Password = "",
                UserName = ""
            });
        }
        
        /// <summary>
        /// The parameter is dynamic, so the inner call is bound at run time to the overload for the
        /// config's concrete type: ONVIF, simple URI or pattern URI.
        /// </summary>
        private PlaybackModel CreatePlaybackModel(dynamic configModel)
        {
            return CreatePlaybackModel(configModel);
        }

        /// <summary>
        /// A manual ONVIF config yields the same playback type as discovery, but with its own name,
        /// URIs and credentials.
        /// </summary>
        private PlaybackModel CreatePlaybackModel(OnvifManualDeviceConfigModel configModel)
        {
            return new OnvifPlaybackModel(configModel.Uris, configModel.Name, new Credentials()
            {
                UserName = configModel.UserName,
                Password = configModel.Password
            });
        }

        /// <summary>
        /// A single fixed stream URI plus the config's credentials.
        /// </summary>
        private PlaybackModel CreatePlaybackModel(SimpleUriManualDeviceConfigModel configModel)
        {
            return new ManualPlaybackModel(configModel.StreamUri, new Credentials()
            {
                UserName = configModel.UserName,
                Password = configModel.Password
            });
        }

        /// <summary>
        /// Copies each pattern field into a new PatternData instead of passing on the config's own
        /// pattern object.
        /// </summary>
        private PlaybackModel CreatePlaybackModel(PatternUriManualDeviceConfigModel configModel)
        {
            return new ManualPatternPlaybackModel(new PatternData(configModel.PatternData.Prefix,
                configModel.PatternData.IpAddr, configModel.PatternData.Port, configModel.PatternData.Uri,
                configModel.PatternData.Width, configModel.PatternData.Height, configModel.PatternData.Channel), new Credentials
            {
                UserName = configModel.UserName,
                Password = configModel.Password
            });
        }

        /// <summary>
        /// Takes one parameter per payload kind that Start emits: open wizard, the two tip popups,
        /// add channel, the removed device's Id, and refresh.
        /// </summary>
        private void Match(
            Unit openAddManual,
            Unit openResolutionPopup,
            Unit openNotWorkingPopup,
            VideoDeviceModel addChannel,
            Guid removeDevice,
            Unit refresh)
        {
        }
    }
}
