/*
 * Plays a video source through a native playback library and routes each decoded frame to a list
 * of frame processors. Configuration calls are queued onto one dedicated source scheduler, which
 * rebuilds the native session (destroy, create, configure, set location, register callback, start)
 * and then steps it from a background loop. Frames from the native callback feed an FPS counter, a
 * resolution stream and a once-per-second frame buffer. A frames timer turns that buffer into
 * actions: disabled, no signal, restart, reboot, or normal frames. Those actions become video
 * states, a restart of the source, or an exit signal for observers.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using Ixnotro.Common.Types;
using Ixnotro.Common.Utils;
using Ixnotro.Common.Utils.DevicesManagement;
using Ffmpeg;
using Loggers;
using Player.Contracts;
using Player.Interfaces;
using Resolution = Ixnotro.Common.Utils.DevicesManagement.Resolution;
using UtilsCommon;
using UtilsDisposables;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Reactive.Disposables;
using LoggerEx = Loggers.LoggerEx;


namespace Player.Playback
{
    /// <summary>
    ///  ffmpeg player, with framesProcessors
    /// </summary>
    public class Playback : IDisposable
    {
        #region Fields

        /// <summary>
        /// Written only on the source scheduler and null until the first SetSourceParams;
        /// StartVideoSourceUnsave returns early while it is null.
        /// </summary>
        private VideoSourceParams _params;
        private readonly SourceProvider _lastSource;
        /// <summary>
        /// Keeps the delegate handed to native code referenced, so the garbage collector cannot
        /// reclaim it while the native side may still call it.
        /// </summary>
        private object _callbackHolder;
        /// <summary>
        /// An EventLoopScheduler runs its work on one thread in order, so source changes, disabling
        /// and restarts never overlap.
        /// </summary>
        private readonly IScheduler _sourceScheduler;
        private readonly IScheduler _syncCurrent;
        private readonly CompositeTrack _disposables;
        private readonly CompositeTrack _syncDisp = new CompositeTrack();
        private readonly FramesTimer _framesTimer;
        /// <summary>
        /// The single native session wrapper, reused across restarts: each restart destroys and
        /// recreates its handle rather than replacing this object.
        /// </summary>
        private readonly PlayFlowData dllData;

        private ISubject<Unit> _subjSetStarted = new Subject<Unit>();
        private Subject<Unit> _subjeExit = new Subject<Unit>();
        private readonly FpsCounter _subjFpsCounter = new FpsCounter();
        /// <summary>
        /// Holds the running step loop; clearing it stops the loop before the native handle is
        /// destroyed.
        /// </summary>
        private readonly SerialTrack _playbackDisposable = new SerialTrack();
        private readonly SerialTrack _setSourceDisposable = new SerialTrack();
        private readonly SerialTrack _authorizationDisposable = new SerialTrack();
        private List<IFrameProcessor> _frameProcessors = new List<IFrameProcessor>();
        private readonly OnFrameLogger _onFrameLogger = new OnFrameLogger();

        private readonly BehaviorSubject<int>
            _subjOriginResolution =
                new BehaviorSubject<int>(0); //////   заполняется в новом фрейме, высота.

        private VideoStateManager _videoStateManager;
        private readonly Subject<Unit> _subjectFrame = new Subject<Unit>();
        private readonly ISubject<PlayFlowData> _playFlowDll;
        private PlayflowDll.mainflow_logger _logger;
        /// <summary>
        /// Number of frames dropped between processed frames, copied from the clamped parameters on
        /// each start.
        /// </summary>
        private int _skipFrames;
        /// <summary>
        /// Counts the frames dropped since the last processed frame; it is used only by the native
        /// callback.
        /// </summary>
        private int localCounter;

        public IObservable<double> ObserveVideoFps => _subjFpsCounter.ObserveVideoFps;
        public IObservable<VideoState> ObserveVideoState => _videoStateManager.ObserveState;
        public IObservable<string> ObserveLastRowSource => _lastSource.ObserveLastPureSource;
        public IObservable<int> ObserveOriginResolution => _subjOriginResolution;
        public IObservable<Unit> ObserveOnFrame => _subjectFrame;
        public IObservable<Unit> ObserveExit => _subjeExit;
        public IObservable<Unit> ObserveStarted => _subjSetStarted;
        public IObservable<PlayFlowData> ObservePlayflowDll => _playFlowDll;
        public string LastMarkedSource => _lastSource.Marked;

        public IScheduler SourceScheduler => _sourceScheduler;

        #endregion


        #region constructors

        /// <summary>
        /// Loads the native wrapper, wires native and per-frame log messages into the logger, and
        /// starts the frame-timer pipeline; nothing plays until SetSourceParams is called.
        /// </summary>
        public Playback(IChannelStateHost iHost, IScheduler syncCurrent)
        {
            _syncCurrent = syncCurrent;
            _sourceScheduler = _sourceScheduler = new EventLoopScheduler();
            _videoStateManager = new VideoStateManager(iHost, syncCurrent);
            _disposables = new CompositeTrack();
            _lastSource = new SourceProvider();
            _playFlowDll = new ReplaySubject<PlayFlowData>(1);

            _framesTimer = new FramesTimer();
            try
            {
                // The wrapper is registered with the composite, so disposing the playback also
                // releases the native library.
                dllData = _disposables.AddNew(new PlayFlowData());
            }
            catch (Exception ex)
            {
                ex.Log();
            }

            _disposables.Add(_authorizationDisposable);
            _disposables.Add(_playbackDisposable);
            _disposables.Add(_setSourceDisposable);
            _disposables.Add(Disposable.Create(() =>
            {
                _callbackHolder = null;
            }));


            // The logger struct lives in a field because it is passed by reference to the native
            // side after each source start.
            _logger = new PlayflowDll.mainflow_logger();
            _logger.callback = VideoLogger.MainflowCallback;
            _logger.level = Logger.Level.Info;
            VideoLogger.ObserveMessage.Subscribe(msg =>
            {
                if (msg != null)
                    LoggerEx.Log(msg);
            }, e => e.Log(), _disposables);

            _onFrameLogger.ObserveMessage.Subscribe(msg => LoggerEx.LogFrame(msg), e => e.Log(), _disposables);

            // The timer subscriptions live for the whole playback, not per source, so they survive
            // restarts.
            _disposables.Add(ProcessTimer());
        }

        #endregion

        /// <summary>
        /// Replaces the whole processor list rather than appending; the same instance is then read
        /// from the native frame callback.
        /// </summary>
        public void AddFrameProсessors(params IFrameProcessor[] processors)
        {
            _frameProcessors.Clear();
            _frameProcessors.AddRange(processors);
        }


        /// <param name="reducedResolution">сокращенное разрешение, не высота</param>
        public void SetSourceParams(bool disabled,
            bool authorizationRequested,
            int skippedFrames, string uri,
            string markedUri, bool useHw,
            int noSignalTimeout,
            Resolutions reducedResolution,
            ResolutionModel webResol)
        {
            // Only the most recent request is held: the holder is cleared, then the new scheduled
            // work is stored in it.
            _setSourceDisposable.Disposable = null;
            _setSourceDisposable.Disposable = _sourceScheduler.Schedule(() =>
            {
                // Clamps to the range 0..2, for example 5 becomes 2 and -3 becomes 0.
                skippedFrames = Math.Max(0, Math.Min(2, skippedFrames));
                _params = new VideoSourceParams(disabled,
                    skippedFrames, useHw, noSignalTimeout, reducedResolution, webResol);
                // The timer and the source are recorded even when disabled, so a later restart
                // still has a source to open.
                _framesTimer.Start(_params.NoSignalTimeout, disabled, authorizationRequested);
               

                _lastSource.SetSource(markedUri, uri);


                if (disabled)
                    return;

                // Runs inline on the source scheduler, because this lambda already executes there.
                StartVideoSourceUnsave();
            });
        }


        /// <summary>
        /// Publishes null so that observers of the native session drop it. The loop is stopped
        /// before the handle is destroyed, and then the started signal fires.
        /// </summary>
        private void DisablePlayback()
        {
            _playFlowDll.OnNext(null);
            _playbackDisposable.Disposable = null;
            try
            {
                dllData.Clear();
            }
            catch (Exception ex)
            {
                ex.LogDebug1();
            }

            _subjSetStarted.OnNext(Unit.Default);
        }

        #region Private

        /// <summary>
        /// Rebuilds the native session from _params and the marked source. Any exception becomes an
        /// internal error state, and failures return before the loop is started.
        /// </summary>
        private void StartVideoSourceUnsave()
        {
            if (_params == null)
            {
                LoggerEx.Log("params null");
                return;
            }

            if (_lastSource.Marked == null)
            {
                LoggerEx.Log("source null");
                return;
            }

            LoggerEx.Log(
                $"{Environment.NewLine}SET VIDEO SOURCE:{Environment.NewLine}use HW: {_params.UseHardware}    {_lastSource.Marked?.EncryptAes()}");


            try
            {
                // The step loop must stop before Clear destroys the handle it steps, and Create
                // must come before any setter that uses the handle.
                _playbackDisposable.Disposable = null;
                dllData.Clear();
                dllData.Create();
                _subjFpsCounter.Reset();
                _skipFrames = _params.SkipFrame;
                LoggerEx.LogDebug1($"Skipping frames: {_skipFrames}");

                dllData.SetHWDecoding(_params.UseHardware);

                // A webcam gets an exact capture resolution; any other source gets a reduced frame
                // size.
                if (_params.IsWebcam && _params.WebcamResolution != null)
                {
                    var selected =
                        new Resolution(_params.WebcamResolution.Width, _params.WebcamResolution.Height).ToString();
                    LoggerEx.LogDebug1("Resolution: " + selected);
                    dllData.SetVideoResolution(selected);
                }
                else
                {
                    // Passes zero as the width and the value from GetSize as the height.
                    var reducedSize = _params.ReducedResolution.GetSize();
                    LoggerEx.LogDebug1($"Resolution: {reducedSize}");
                    dllData.SetReducedFrameSize(0, reducedSize);
                }

              

                dllData.SetRealTime(true);
                LoggerEx.LogDebug1("[#] Set video source [#] " + _lastSource.Marked?.EncryptAes());
                // An unauthorized result pauses the frames timer; any other failure unpauses it.
                // In both cases a matching state is set and the native session is not started.
                var r = dllData.SetVideoSourceLocation(_lastSource.Marked);
                if (r != Result.E_Ok)
                {
                    if (r == Result.E_UNAUTHORIZED)
                    {
                        LoggerEx.Log("Set video state UNAUTHORIZED");
                        VideoState(new UnauthorizedState());
                        _framesTimer.SetPaused(true);
                    }
                    else
                    {
                        LoggerEx.Log($"MainManager_SetVideoSourceLocation return: {r}");
                        VideoState(new SetSourceErrorState("Set video source fail"));
                        _framesTimer.SetPaused(false);
                    }
                    return;
                }

                LoggerEx.LogDebug1("Reset Video state");
                // Published only after the location is accepted; the replay subject hands this
                // session to late subscribers too.
                _playFlowDll.OnNext(dllData);
                _authorizationDisposable.Disposable = null;
                _framesTimer.SetPaused(false);
                // Setting the logger is deferred to the synchronization scheduler, and its errors
                // are logged instead of aborting the start.
                _syncCurrent.Schedule(() =>
                {
                    try
                    {
                        dllData.SetLogger(ref _logger);
                    }
                    catch (Exception ex)
                    {
                        ex.Log();
                    }
                });
                // The frame callback is registered before Start, so frames produced from the first
                // step onward reach NewFrame.
                SetCallBack(dllData);

                Start(dllData);
            }
            catch (Exception e)
            {
                VideoState(new InternalErrorState("Internal error"));
                e.Log();
            }
        }

        /// <summary>
        /// Queued on the source scheduler so that it stays in order with pending SetSourceParams
        /// work. Enabling only updates the timer and does not restart playback here.
        /// </summary>
        public void SetDisabled(bool disabled)
        {
            _sourceScheduler.Schedule(() =>
            {
                if (disabled)
                    DisablePlayback();

                _framesTimer.SetDisabledImmediately(disabled);
            });
        }


        /// <summary>
        /// Waits for the source to be set (the replay subject fires at once if it already was),
        /// then restarts once on the source scheduler.
        /// </summary>
        private void StartVideoSource()
        {
            _lastSource.ObserveInited.ObserveOn(_sourceScheduler).Take(1).Subscribe(_ =>
            {
                StartVideoSourceUnsave();
            }, e => e.Log(), _disposables);
        }

        private void VideoState(VideoState state)
        {
            _videoStateManager.SetState(state);
        }

        /// <summary>
        /// The loop is installed before the native Start call, so stepping begins as soon as the
        /// session runs.
        /// </summary>
        private void Start(PlayFlowData dllData)
        {
            try
            {
                _playbackDisposable.Disposable = null;
                _playbackDisposable.Disposable = StartPlayBackLoop(dllData);
                dllData.Start();
            }
            catch (Exception ex)
            {
                ex.Log();
            }
        }


        /// <summary>
        /// Steps the native pipeline in a loop on a high-priority thread, with a short delay
        /// between steps. Disposing the returned handle sets the flag and waits until the loop has
        /// ended after its current step.
        /// </summary>
        private IDisposable StartPlayBackLoop(PlayFlowData dllData)
        {
            // Captured by both lambdas: the loop reads it and the returned handle sets it.
            bool stop = false;
            var loop = Task.Run(async () =>
            {
                try
                {
                    // Raising the priority is best effort; a failure is only logged and the loop
                    // still runs.
                    Thread.CurrentThread.Priority = ThreadPriority.Highest;
                }
                catch (Exception e)
                {
                    e.Log();
                }

                LoggerEx.LogDebug1("## START PLAYBACK LOOP ##");
                while (!stop)
                {
                    dllData.Step();
                    // Pauses about 1 ms between steps so the loop yields and does not spin on the
                    // thread.
                    await Task.Delay(TimeSpan.FromMilliseconds(1));
                }

                LoggerEx.LogDebug1(Environment.NewLine + " ## STOP PLAYBACK LOOP ##");
            });

            // Disposal blocks until the current Step finishes and the loop exits.
            return Disposable.Create(() =>
            {
                stop = true;
                try
                {
                    loop.Wait();
                }
                catch (Exception e)
                {
                    e.Log();
                }
            });
        }

        private void SetCallBack(PlayFlowData dllData)
        {
            var callback = new Workflow_callback(Callback);
            dllData.AddVideoCallback(callback, IntPtr.Zero);
            _callbackHolder = callback;
        }

        /// <summary>
        /// Native entry point for each frame. Exceptions are logged and reported as E_FAIL instead
        /// of crossing into native code.
        /// </summary>
        private Result Callback(IntPtr input, ref IntPtr output_, IntPtr ud)
        {
            try
            {
                output_ = NewFrame(input);
                return Result.E_Ok;
            }
            catch (Exception ex)
            {
                ex.Log();
            }

            return Result.E_FAIL;
        }


        #endregion

        #region Messages

        /// <summary>
        /// Returns one composite owning both timer subscriptions, so the constructor can register
        /// them for disposal together.
        /// </summary>
        IDisposable ProcessTimer()
        {
            var collection = new CompositeTrack();
            // Collects frame signals in 1-second windows and tells the timer whether at least one
            // successful frame arrived in each window.
            _subjectFrame.Buffer(TimeSpan.FromSeconds(1)).ObserveOnSafe(_sourceScheduler).Subscribe(
                f => { _framesTimer.Frame(f.Count > 0); }, e => e.Log(), collection);

            //  Process action
            _framesTimer.ObserveAction.ObserveOnSafe(_syncCurrent).Subscribe(act =>
            {
                switch (act)
                {
                    case FramesActions.Disabled:
                        LoggerEx.LogDebug1("DISABLED");
                        VideoState(new SwitchOffState());

                        break;
                    case FramesActions.Nosignal:
                        LoggerEx.Log("No signal");
                        VideoState(new NoSignalState(Interfaces.EVideoState.NoSignal));
                        break;
                    // Restarts from the last stored source and parameters, not from new input.
                    case FramesActions.Restart:
                        LoggerEx.Log("Reset, set video source");
                        StartVideoSource();
                        break;
                    // Signals exit to observers only; the playback itself is not torn down here.
                    case FramesActions.Reboot:
                        LoggerEx.Log(Environment.NewLine + "Reboot" + Environment.NewLine);
                        _subjeExit.OnNext(Unit.Default);
                        break;
                    // Any other action is shown as normal frames.
                    default:
                        VideoState(new NormalFramesState());
                        break;
                }
            }, e => e.Log(), collection);
            return collection;
        }

        #endregion

        #region FramesCallbacks

        /// <summary>
        /// Drops frames according to _skipFrames. Processed frames update the resolution and are
        /// passed to every processor, and the output pointer is always zero.
        /// </summary>
        private IntPtr NewFrame(IntPtr input)
        {
            if (input == IntPtr.Zero)
                return IntPtr.Zero;

            // With _skipFrames = 2, frames arrive as counter 0 (skip), 1 (skip), 2 (process and
            // reset), so one frame in three is processed; with 0, every frame is processed.
            if (localCounter < _skipFrames)
            {
                localCounter++;
                return IntPtr.Zero;
            }

            localCounter = 0;
            // Emits the height only when it changes; for example, repeated 1080-line frames
            // produce a single 1080 after the initial 0.
            var dim = dllData.GetOriginalFrameSize();
            if (_subjOriginResolution.Value != dim.Height)
                _subjOriginResolution.OnNext((int)dim.Height);

            // All stops at the first processor that returns false, so later processors do not see
            // that frame.
            var success = _frameProcessors.All(
                p => p.NewFrame(input, e =>
                {
                    _onFrameLogger.LogFrame(e.ToString());
                }));

            // The FPS counter counts every processed frame, but the frame signal that feeds the
            // timer fires only when all processors succeed.
            _subjFpsCounter.NewFrame();
            if (success)
                _subjectFrame.OnNext(Unit.Default);


            return IntPtr.Zero;
        }

        #endregion

        #region Dispose

        /// <summary>
        /// Stops the step loop first so that no Step runs against a handle that disposal is about
        /// to destroy.
        /// </summary>
        public void Dispose()
        {
            _playbackDisposable.Disposable = null;
            _disposables.Dispose(e => e.Log());
            _syncDisp.Dispose(e => e.Log());
            dllData.Dispose();
        }

        #endregion

        /// <summary>
        /// Immutable snapshot of the parameters used by one source start.
        /// </summary>
        class VideoSourceParams
        {
            public bool UseHardware { get; }
            public int NoSignalTimeout { get; } = -1;
            public ResolutionModel WebcamResolution { get; }
            public Resolutions ReducedResolution { get; }

            /// <summary>
            /// A webcam is identified solely by having a capture resolution.
            /// </summary>
            public bool IsWebcam => WebcamResolution != null;

            public bool Disabled { get; }

            public int SkipFrame { get; }



            public VideoSourceParams(bool disabled, int skipFrames, bool useHw, int noSignalTimeout, Resolutions reducedResolution, ResolutionModel webResol)
            {
                Disabled = disabled;
                SkipFrame = skipFrames;
                UseHardware = useHw;
                NoSignalTimeout = noSignalTimeout;
                ReducedResolution = reducedResolution;
                WebcamResolution = webResol;
            }


            /// <summary>
            /// Copies the hardware flag and both resolutions from prev and sets the new timeout. A
            /// null prev yields false and default values, and Disabled and SkipFrame stay false and
            /// 0.
            /// </summary>
            public VideoSourceParams(VideoSourceParams prev, int nosignal)
            {
                NoSignalTimeout = nosignal;
                UseHardware = prev?.UseHardware ?? false;
                ReducedResolution = prev?.ReducedResolution ?? default(Resolutions);
                WebcamResolution = prev?.WebcamResolution;
            }
        }
    }

    /// <summary>
    /// Thin wrapper over the native session handle. Create must be called before the setters, Start
    /// and Step, and Clear destroys the handle.
    /// </summary>
    public class PlayFlowData : DisposableBase
    {
        private PlayflowDll Dll { get; }


        private IntPtr Handle { get; set; }

        internal PlayFlowData() : base(null)
        {
            // Loads the native library by file name at construction, before any session exists.
            Dll = new PlayflowDll("ffmpegWrapper.dll");
        }

        internal void SetLogger(ref PlayflowDll.mainflow_logger logger)
        {
            Dll.MainManager_SetLogger(ref logger);
        }

        /// <summary>
        /// Replaces Handle without destroying the old one, which is why callers run Clear first.
        /// </summary>
        internal void Create()
        {
            Handle = Dll.MainManager_Create();
        }

        /// <summary>
        /// Destroys the session and zeroes the handle, so a second Clear, or a Clear before Create,
        /// does nothing.
        /// </summary>
        internal void Clear()
        {
            if (Handle == IntPtr.Zero)
                return;
            Dll?.MainManager_Destroy(Handle);
            Handle = IntPtr.Zero;
        }

        internal void SetHWDecoding(bool useHw)
        {
            Dll.MainManager_SetHWDecoding(Handle, useHw);
        }

        internal void SetReducedFrameSize(int w, int h)
        {
            Dll.MainManager_SetReducedFrameSize(Handle, w, h);
        }

        internal void SetRealTime(bool realTime)
        {
            Dll.MainManager_SetRealTime(Handle, realTime);
        }

        internal void SetVideoResolution(string resolution)
        {
            Dll.MainManager_SetVideoResolution(Handle, resolution);
        }
        internal Result SetVideoSourceLocation(string source)
        {
            return Dll.MainManager_SetVideoSourceLocation(Handle, source);
        }

        internal void Start()
        {
            Dll.MainManager_Start(Handle);
        }

        internal void AddVideoCallback(Workflow_callback callback, IntPtr zero)
        {
            Dll.MainManager_AddVideoCallback(Handle, callback, IntPtr.Zero);
        }
        /// <summary>
        /// Reads the size from native out parameters into a Size.
        /// </summary>
        internal Size GetOriginalFrameSize()
        {
            Dll.MainManager_GetOriginalFrameSize(Handle, out var width, out var height);
            return new Size
            {
                Width = width,
                Height = height
            };
        }

        #region Recording

        public Result StartEventRecording(string file)
        {
            return Dll.MainManager_StartEventRecording(Handle, file);
        }

        public void SetEncodingParameters(ref PlayflowDll.encoding_parameters encodingParameters)
        {
            Dll.MainManager_SetEncodingParameters(Handle, ref encodingParameters);
        }

        public void RemoveVideoDestination()
        {
            Dll.MainManager_RemoveVideoDestination(Handle);
        }


        public void AddVideoDestinationLocation(string location)
        {
            Dll.MainManager_AddVideoDestinationLocation(Handle, location);
        }

        /// <summary>
        /// The native side fills a freshly created struct passed by reference, and that struct is
        /// returned.
        /// </summary>
        public PlayflowDll.encoding_parameters GetEncodingParameters()
        {
            PlayflowDll.encoding_parameters encodingParameters = new PlayflowDll.encoding_parameters();
            Dll.MainManager_GetEncodingParameters(Handle, ref encodingParameters);
            return encodingParameters;
        }

        /// <summary>
        /// Advances the native pipeline by one step; it is called repeatedly by the playback loop.
        /// </summary>
        internal void Step()
        {
            Dll?.MainManager_Step(Handle);
        }

        #endregion



        /// <summary>
        /// Only explicit disposal releases the session and then the library; the finalizer path
        /// returns at once.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (!disposing)
                return;

            Clear();
            Dll?.Dispose(e => e.Log());
        }
    }


    /// <summary>
    /// Keeps the marked source used to open the stream alongside the pure source published to
    /// observers.
    /// </summary>
    internal class SourceProvider
    {
        public string Marked { get; private set; }
        public IObservable<string> ObserveLastPureSource => _subjLastPureSource;
        public IObservable<bool> ObserveInited => _subjInited;

        private readonly ISubject<string> _subjLastPureSource = new ReplaySubject<string>(1);
        private readonly ISubject<bool> _subjInited = new ReplaySubject<bool>(1);

        public SourceProvider()
        {
        }

        /// <summary>
        /// Marked is stored before notifying, so subscribers to ObserveInited already see the new
        /// value.
        /// </summary>
        public void SetSource(string marked, string pure)
        {
            Marked = marked;
            _subjLastPureSource.OnNext(pure);
            _subjInited.OnNext(true);
        }
    }


    /// <summary>
    /// Collects messages sent by the native logger callback through one static subject shared by
    /// every playback.
    /// </summary>
    public sealed class VideoLogger
    {
        /// <summary>
        /// Each access builds a new pipeline. Messages are gathered in 5-second windows, empty
        /// windows are skipped, and duplicates in a window are removed; for example, "a", "b", "a"
        /// become "a" and "b" on two lines.
        /// </summary>
        public static IObservable<string> ObserveMessage => _subjMessage.Buffer(TimeSpan.FromSeconds(5)).Where(i => i.Count > 0).Select(msg => string.Join(Environment.NewLine, msg.Distinct()), e => e.Log());
        private static ISubject<string> _subjMessage { get; } = new Subject<string>();

        /// <summary>
        /// Called from native code with each log line; the user-data pointer is ignored.
        /// </summary>
        public static void MainflowCallback(string message, IntPtr userData)
        {
            _subjMessage.OnNext(message);
        }
    }
}
