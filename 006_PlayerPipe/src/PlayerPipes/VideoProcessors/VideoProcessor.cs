/*
 * Turns decoded frames into a WPF video tile inside a WinForms ElementHost, which is re-parented
 * into a window handle given by the host. The constructor wires config, metadata, name, permission
 * and recording streams into the view model, the metadata overlay and the VideoHost, and registers
 * subscriptions in _disposables. SetContext sets the target window and starts a 100 ms poll that
 * sizes the host to it. NewFrame drops frames while no window is set or the skip processor says
 * so, then converts the frame and draws it. Dispose ends the subscriptions and frees the host.
 */
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Linq;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms.Integration;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Threading;
using BrandContract;
using Ixnotro.Common;
using Ixnotro.Common.Models;
using Ixnotro.Common.Types;
using Ixnotro.Core.Configs;
using Ixnotro.Core.Interfaces.Permissions;
using Ffmpeg;
using ValvoNia.Interfaces.Types;
using Loggers;
using MetadataRenderer;
using MetadataRenderer.Models;
using Player.Interfaces;
using Player.Pipe.PlayerPipes.RecorderProcessors;
using Player.Pipe.UiElements;
using Player.Pipe.UiElements.Control;
using Player.Pipe.ViewModels;
using Player.Playback;
using UtilsCommon;
using UtilsDisposables;
using UtilsWinApi;
using UtilsWpf;
using VAnalytics.Types;

namespace Player.Pipe.PlayerPipes.VideoProcessors
{
    public class VideoProcessor : IDisposable, IFrameProcessor
    {
        public static IntPtr HWND_MESSAGE = new IntPtr(-3);

        private readonly CompositeTrack _disposables = new CompositeTrack();
        private readonly string _channelId;
        private readonly VideoHost _viewHost;
        /// <summary>
        /// Holds the window-size poll started by SetHwnd. It is also in _disposables, so Dispose
        /// stops it.
        /// </summary>
        private readonly SerialTrack _hwndDisposable = new SerialTrack();
        /// <summary>
        /// Guards Hwnd, which NewFrame reads on the frame thread while SetHwnd and the poll write
        /// it.
        /// </summary>
        private readonly object sync = new object();
        /// <summary>
        /// Seeded with null and only handed to the metadata panel.
        /// </summary>
        private readonly BehaviorSubject<string> _subjFrameRate = new BehaviorSubject<string>(null);
        private int _lastTick = 0;
        private int _lastFrameRate = 0;
        private int _frameRate = 0;
        private readonly MetadataRendererPanel _metaRenderer;
        private readonly VideoHostViewModel _videoViewModel;
        private int _processId;
        private readonly IObservable<LocationPermissionFlags[]> _obsPermissions;
        private readonly FrameSkip _frameSkip;
        /// <summary>
        /// The metadata panel gets its own processor from the same FrameSkip, so both follow one
        /// idle state but keep separate clocks.
        /// </summary>
        private readonly IFramesSkip _skipProcessor;

        public IObservableCommand<Unit> ObserveInfo { get; }
        public IObservableCommand<Unit> ObserveRemove { get; }
        public IObservableCommand<Guid> ShowArchive { get; }
        public IObservableCommand<Unit> ObserveCalibrate { get; }
        public IObservableCommand<Unit> ObserveHeatmap { get; }
        public IObservableCommand<Unit> ObserveAnalyticsProfiles { get; }
        public IObservableCommand<Unit> ObserveRecordingSettings { get; }
        public IObservableCommand<Unit> ObserveEventsSettings { get; }
        public IObservable<string> ObserveDrop { get; }
        public IObservable<Unit> ObserveDoubleClick { get; }

        /// <summary>
        /// Kept equal to the target window's size by the poll in SetHwnd, so frames are fitted to
        /// that window.
        /// </summary>
        private int VideoHostWidth => VideoVisualizationHost?.Width ?? 0;

        private int VideoHostHeight => VideoVisualizationHost?.Height ?? 0;
        public Int64 Hwnd{ get; private set; }
        public Int64 OwnerHandle { get; private set; }
        private ElementHost VideoVisualizationHost { get; set; }

        public VideoProcessor(string channelId, Action<String> frameLog, 
            IObservable<string> observeName,
            IObservable<VAnalytics.Types.VAMetadata> observeMetadata,
            IObservable<Ixnotro.Common.Models.AnalyticsModel> observeAnalyticsModel,
            IObservable<bool> observeIsOnline,
            IObservable<UiConfigIpc> obsUiConfig,
            IRecordingHost recordHost,
            IObservable<LocationPermissionFlags[]> obsPermissions,
            IObservable<string> observeUserId,
            IServiceResources serviceResources)
        {
            var obsConfig = obsUiConfig.ReplayShare();
            _channelId = channelId;
            _processId = Process.GetCurrentProcess().Id;
            _obsPermissions = obsPermissions;
            _disposables.Add(_hwndDisposable);
            // 15 fps normally, one frame every two seconds when idle.
            _frameSkip = new FrameSkip(15, 0.5);
            // An idle timeout of 0 in the UI config turns idle mode off.
            _disposables.Add(_frameSkip.Run(obsConfig.Select(i=>i.IdleTimeout)));
            _skipProcessor = _frameSkip.GetProcessor();

            _disposables.AddNew(RecordingConfigManager.Get(channelId));

            // These streams are marshalled to the context that is current while the constructor
            // runs, so construction belongs on the UI thread.
            _videoViewModel = new VideoHostViewModel(_channelId, recordHost.ObserveRecordingState.ObserveOnSafe(SynchronizationContext.Current));
            _frameSkip.ObserveIdle.ObserveOn(SynchronizationContext.Current).Subscribe(i => { _videoViewModel.SetIdle(i); }, e => e.Log(), _disposables);

            var obsPaid = observeIsOnline.ObserveOnSafe(SynchronizationContext.Current).ReplayShare();
            var _obsUserName = observeName.ObserveOnSafe(SynchronizationContext.Current).ReplayShare();
           
            var obsCulture = obsConfig.Select(i => i.Locale.ToString()).ObserveOnSafe(SynchronizationContext.Current).DoSafe(name => name.Log(), e => e.Log());

            var metaAdapter = new RenderMetaAdapter(serviceResources);
            // CombineLatest rebuilds the render model whenever the metadata, the culture or the
            // analytics model changes, but only after each has produced at least one value.
            var FrameMetadata = observeMetadata
                .CombineLatest(obsCulture, (m, c) => new { meta = m, culture = c })
                .CombineLatest(observeAnalyticsModel, (m, amod)=> new {m.meta, m.culture, analytics = amod})
                .Select(m => metaAdapter.Convert(m.meta, m.analytics, true, true, m.culture), e => e.LogChannel(_channelId));

            _metaRenderer =
                new MetadataRendererPanel(_frameSkip.GetProcessor(),
                    FrameMetadata,
                    _subjFrameRate);

            _viewHost = new VideoHost(frameLog){MetaHost = _metaRenderer,DataContext = _videoViewModel};

            // The player type from the config is passed to the view host's Run, and the
            // subscription is disposed with the rest.
            _disposables.Add(_viewHost.Run(obsConfig.Select(i => i.PlayerType)));

            VideoVisualizationHost = Create(_viewHost);

            ObserveInfo = _videoViewModel.ObserveInfo;
            ObserveRemove = _videoViewModel.ObserveRemove;
            ShowArchive = _videoViewModel.ShowVideoArchiveCommand;
            ObserveCalibrate = _videoViewModel.ObserveCalibrate;
            ObserveHeatmap = _videoViewModel.ObserveHeatmap;
            ObserveAnalyticsProfiles = _videoViewModel.ObserveAnalyticsProfiles;
            ObserveRecordingSettings = _videoViewModel.ObserveRecordingSettings;
            ObserveEventsSettings = _videoViewModel.ObserveEventsSettings;
            ObserveDrop = _videoViewModel.OnDropCommand;

            // While true, double-click and extend/reduce events pass. Each passing event closes
            // the gate for one second.
            var isThrottled = true;
            // Double-clicks and the view model's extend/reduce command are merged. Events arriving
            // during the one-second Loading window are dropped rather than queued.
            ObserveDoubleClick = _viewHost.ObserveMouseDoubleClick(true).Select(_ => Unit.Default, e => e.Log()).Merge(_videoViewModel.ExtendReduceCommand).Where(_ => isThrottled).DoSafe(_ =>
            {
                isThrottled = false;
                _viewHost.Loading = true;
                // Interval with Take(1) acts as a one-shot 1000 ms timer on the UI context.
                // Keeping it in _disposables cancels a pending reopen on Dispose.
                Observable.Interval(TimeSpan.FromMilliseconds(1000)).ObserveOnSafe(SynchronizationContext.Current).Take(1).Subscribe(__ =>
                {
                    isThrottled = true;
                    _viewHost.Loading = false;
                }, e => e.Log(), _disposables);
            }, e => e.Log()).Select(_ => Unit.Default);

            SubscribeOnSafeViewHost(obsPaid, observeUserId.ObserveOnSafe(SynchronizationContext.Current), _obsUserName);
        }

        public void ShowMetadata(bool show)
        {
            $"{Environment.NewLine}show metadata: {show}".Log();
            _metaRenderer.ShowMetadata = show;
        }

        private void SubscribeOnSafeViewHost(
            IObservable<bool> obsPaid,
            IObservable<string> obsUserId, IObservable<string> observeChannelName)
        {
            // The user id is passed through LightLicense.UpdateId with the channel id before it
            // reaches the view model. Each result from Start is matched to a bool that sets
            // whether the overlay shows metadata.
            _videoViewModel.Start(obsPaid,_obsPermissions,
                    obsUserId.Select(i => LightLicense.UpdateId(_channelId, i), e => e.Log()), observeChannelName)
                .Subscribe(it =>
                {
                    it.Match(
                        show =>
                        {
                            _metaRenderer.ShowMetadata = show;
                            return Unit.Default;
                        }
                    );
                },
                e => e.Log(),
                _disposables);
        }

        public bool NewFrame(IntPtr input, Action<Exception> onerr)
        {
            // Hwnd 0 means no target window is set, so the frame is reported as handled without
            // conversion.
            lock (sync)
                if (Hwnd == 0)
                    return true;

            // Checked after the window test, so the throttle clock is not restarted while nothing
            // is shown.
            if (_skipProcessor.Skip())
                return true;

            var res = true;
            IntPtr ptr = IntPtr.Zero;
            try
            {
                // The converted copy belongs to this method and is freed in finally. A zero
                // pointer means there is nothing to draw.
                ptr = PlayflowDll.Frame_GetConvertedCopy(input, 28);
                if (ptr == IntPtr.Zero)
                    return true;

                OutputFrame frame = GetPlane(ptr);
                
                // The frame is fitted into the host's size, and the overlay is given the same
                // rectangle so metadata lines up with the picture.
                var frameSize = ImagePosition.Resize(frame.Width, frame.Height, VideoHostWidth, VideoHostHeight);

                _metaRenderer.SetOutputPosition(frameSize);
                _viewHost.SetFrame(frame);
            }
            catch (Exception ex)
            {
                // Failures in conversion or drawing go to the caller's callback instead of
                // propagating.
                onerr?.Invoke(ex);
            }
            finally
            {
                // Runs even if SetFrame throws. A failure while destroying the copy is only logged
                // and never reaches the caller.
                try
                {
                    if (ptr != IntPtr.Zero)
                        PlayflowDll.Frame_Destroy(ptr);
                }
                catch (Exception ex)
                {
                    ex.LogFrame();
                }
            }
            return res;
        }

        private OutputFrame GetPlane(IntPtr framePtr)
        {
            // Only plane 0 is read. The header's format and plane count are ignored.
            PlayflowDll.Frame_GetHeader(framePtr, out int format, out int count, out int width, out int height, out double ts);

            Plane plane = new Plane();
            // Fills the plane's pointer, stride and size for plane 0 of the converted frame.
            PlayflowDll.Frame_GetPlane(framePtr, 0, out plane.bytes, out plane.stride, out plane.size);

            return new OutputFrame(width, height, plane, ts);
        }


        internal void ShowStateNotification(VideoState state)
        {
            // A missing subscription disables the tile. The error state drives the no-signal
            // display.
            _videoViewModel.SetDisabled(state.State == EVideoState.NotHaveSubscription);
            _videoViewModel.ShowNoSignal = state.ErrorState;
        }

        /// <summary>
        /// Applies a video context from the host: the picture is attached to its window and the
        /// host's menu items go to the tile menu.
        /// </summary>
        internal void SetContext(VideoPipeContext context)
        {
            SetHwnd(context.Hwnd);
            _videoViewModel.AppendMenuItems(context.Items);
        }

        private void SetHwnd(Int64 hwnd)
        {
            try
            {
                // Uses the context current at call time, so the Hwnd change, load/unload and
                // SetParent run there, on the UI thread when called from it.
                var scheduler = new SynchronizationContextScheduler(SynchronizationContext.Current);
                scheduler.Schedule(0, (o, e) =>
                    {
                        lock (sync)
                        {
                            Hwnd = hwnd;
                        }

                        // Handle 0 detaches the view from the ElementHost. A nonzero handle
                        // re-attaches it, and the ElementHost's window is then re-parented into
                        // the host window.
                        if (hwnd == 0)
                            Unload();
                        else
                            Load();

                        if (hwnd != 0)
                            Win32API.SetParent(VideoVisualizationHost.Handle, new IntPtr(hwnd));
                    });

                // Replaces any poll started by an earlier call, so only one runs at a time.
                _hwndDisposable.Disposable = null;
                // Every 100 ms on the captured context, the host is sized to the target window. If
                // GetWindowRect fails, Hwnd is reset to 0 and NewFrame stops drawing, though the
                // view stays attached.
                _hwndDisposable.Disposable = Observable.Interval(TimeSpan.FromMilliseconds(100))
                    .ObserveOnSafe(SynchronizationContext.Current)
                    .Subscribe(b =>
                    {
                        Win32API.RECT rect = new Win32API.RECT();
                        if (Hwnd != 0)
                        {
                            if (Win32API.GetWindowRect(new IntPtr(Hwnd), ref rect))
                            {
                                // A rectangle whose width and height sum to 0 is ignored, so the
                                // host keeps its last size.
                                if (rect.Height + rect.Width > 0)
                                {
                                    VideoVisualizationHost.Width = rect.Width;
                                    VideoVisualizationHost.Height = rect.Height;
                                }
                            }
                            else
                            {
                                lock (sync)
                                {
                                    Hwnd = 0;
                                }
                            }
                        }
                    }, e => { e.Log(); });
            }
            catch (Exception ex)
            {
                ex.Log();
            }
        }

        private void Unload()
        {
            VideoVisualizationHost.Child = null;
        }

        private void Load()
        {
            // Attaches only when detached, so repeated nonzero handles don't reassign the child.
            if (VideoVisualizationHost.Child == null)
                VideoVisualizationHost.Child = _viewHost;
        }

        private ElementHost Create(VideoHost videoHost)
        {
            // Starts at 200 by 160 until the poll applies the window's size. The black background
            // shows through the view's 1-pixel margin.
            ElementHost res = new ElementHost
            {
                Width = 200, Height = 160, Dock = System.Windows.Forms.DockStyle.Fill, BackColor = System.Drawing.Color.Black,
            };

            videoHost.Margin = new Thickness(1);
            videoHost.Background = Brushes.Black;
            videoHost.HorizontalAlignment = HorizontalAlignment.Stretch;
            videoHost.VerticalAlignment = VerticalAlignment.Stretch;
            
            res.Child = videoHost;

            return res;
        }

        public void Dispose()
        {
            // Subscriptions are stopped first, including the size poll that touches the host, and
            // only then is the host detached and disposed. Errors from either step are logged.
            _disposables.Dispose(e => e.Log());
            try
            {
                VideoVisualizationHost.Child = null;
                VideoVisualizationHost.Dispose();
            }
            catch (Exception ex)
            {
                ex.Log();
            }
        }
    }
}
