/*
 * Plays one archive media file through a MediaElement driven by a MediaTimeline clock, and reports
 * its progress as FileTime values. Start sets up playback for each PlaybackModel. It puts every
 * subscription and clock teardown into one CompositeTrack, which is held in _playbackDisp and
 * replaced on the next file or on unload. A timeline aspect from PlaybackProgress converts archive
 * offsets into media time and sets the base playback speed. The mouse wheel adjusts speed, and
 * clicks above the progress band toggle pause.
 */
using Ixnotro.Common.Ui.Control.ArchivePlayer.Models;
using Loggers;
using System;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using UtilsCommon;
using UtilsDisposables;
using UtilsWpf;
using PlaybackModel = Ixnotro.Common.Ui.Control.ArchivePlayer.Models.PlaybackModel;

namespace Ixnotro.Common.Ui.Control.ArchivePlayer
{
    public class ArchiveVideoPlayer : System.Windows.Controls.Control
    {
        public static readonly DependencyProperty ScaleModelProperty =
            PropDpEx.Register("ScaleModel");
        public ScaleModel ScaleModel
        {
            get => (ScaleModel)GetValue(ScaleModelProperty);
            set => SetValue(ScaleModelProperty, value);
        }
        /// <summary>
        /// The registration passes a callback that forwards a PlaybackModel to Start. Besides
        /// OnLoaded, this is how models reach Start.
        /// </summary>
        public static readonly DependencyProperty PlayModelProperty =
            PropDpEx.Register("PlayModel", (ArchiveVideoPlayer o) => new Action<PlaybackModel>(v => o.Start(v)));
        public PlaybackModel PlayModel
        {
            get => (PlaybackModel)GetValue(PlayModelProperty);
            set => SetValue(PlayModelProperty, value);
        }
        public static readonly DependencyProperty IsOnProperty =
            PropDpEx.Register("IsOn");
        public bool IsOn
        {
            get => (bool)GetValue(IsOnProperty);
            set => SetValue(IsOnProperty, value);
        }
        public static readonly DependencyProperty UpdateDurationCommandProperty =
            PropDpEx.Register("UpdateDurationCommand");
        public IObservableCommand<TimeSpan> UpdateDurationCommand
        {
            get => (IObservableCommand<TimeSpan>)GetValue(UpdateDurationCommandProperty);
            set => SetValue(UpdateDurationCommandProperty, value);
        }
        public static readonly DependencyProperty SelectCommandProperty =
            PropDpEx.Register("SelectCommand");
        public IObservableCommand<DateTime> SelectCommand
        {
            get => (IObservableCommand<DateTime>)GetValue(SelectCommandProperty);
            set => SetValue(SelectCommandProperty, value);
        }
        public static readonly DependencyProperty ProgressProperty =
         PropDpEx.Register("Progress");
        public FileTime Progress
        {
            get => (FileTime)GetValue(ProgressProperty);
            set => SetValue(ProgressProperty, value);
        }
        /// <summary>
        /// Created once in the constructor. The clock, seeking and speed changes all go through it.
        /// </summary>
        public MediaElement PlaybackElement { get; }
        public PlaybackProgress PlaybackProgress { get; }
        /// <summary>
        /// Holds the track of the file currently set up. Start and OnUnloaded assign null to drop
        /// it.
        /// </summary>
        private readonly SerialTrack _playbackDisp = new SerialTrack();
        /// <summary>
        /// Stores the path of the opened file; empty means nothing is open. Start seeks instead of
        /// reopening when the path matches, and OnUnloaded clears it so the next load reopens.
        /// </summary>
        private string _currentPlay = "";
        private TimeSpan _position;
        public ArchiveVideoPlayer()
        {
            PlaybackElement = new MediaElement();
            PlaybackElement.ScrubbingEnabled = true;
            PlaybackElement.Stretch = Stretch.Uniform;
            PlaybackProgress = new PlaybackProgress(DateTime.Now);

            Loaded += this.OnLoaded;
            Unloaded += this.OnUnloaded;
        }
        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            this.IsOn = true;
            // Reopens the current PlayModel paused (resume), because OnUnloaded tore down the
            // clock.
            Start(PlayModel, true);
        }


        private void OnUnloaded(object sender, RoutedEventArgs e)
        {
            IsOn = false;
            _currentPlay = "";
            _position = PlaybackElement.Position;
            // Stops and detaches the clock before the track is dropped, so nothing keeps playing
            // while unloaded.
            PlaybackElement.Clock?.Controller.Stop();
            PlaybackElement.Clock?.Controller.Remove();
            _playbackDisp.Disposable = null;
        }
        protected void SetScale(double scale)
        {
            if (PlaybackElement.Clock == null)
                return;
            PlaybackElement.Clock.Controller.SpeedRatio = scale;
        }
        protected void Start(PlaybackModel model, bool resume = false)
        {
            // A null model or a blank path switches IsOn off and leaves any existing playback
            // untouched.
            if (string.IsNullOrWhiteSpace(model?.Path))
            {
                IsOn = false;
                return;
            }
            IsOn = true;
            try
            {
                var timelineAspect = PlaybackProgress.GetPhysicalAspect(PlaybackElement.Clock, model.PhysicalDuration.TotalMilliseconds);
                if (_currentPlay == model.Path)
                {
                    // Worked example: FromInterval 60 s with an aspect of 2 seeks to 30 s of media
                    // time.
                    var delay = TimeSpan.FromMilliseconds((model.FromInterval.TotalMilliseconds) / timelineAspect);
                    PlaybackElement.Clock.Controller.SeekAlignedToLastTick(delay, System.Windows.Media.Animation.TimeSeekOrigin.BeginTime);
                    return;
                }
                CompositeTrack track = new CompositeTrack();
                // The previous track is released first, so its teardown stops the old clock and
                // clears Source before the new track is installed.
                _playbackDisp.Disposable = null;
                _playbackDisp.Disposable = track;
                // Uses ReplaySubject(1) so a subscriber that arrives after MediaOpened still
                // receives the opened signal.
                var loaded = new ReplaySubject<Unit>(1);
                double scale = 1;
                SafeEx.Subscribe(Observable.FromEventPattern<RoutedEventHandler, RoutedEventArgs>(h => PlaybackElement.MediaOpened += h, h => PlaybackElement.MediaOpened -= h), _ =>
                {
                    var duration = PlaybackElement.Clock.NaturalDuration;
                    if (duration.HasTimeSpan)
                        UpdateDurationCommand?.Execute(duration.TimeSpan);
                    loaded.OnNext(Unit.Default);
                    // Recomputes the aspect once the clock knows its natural duration, then seeks
                    // to the start offset. The base speed becomes 1/aspect, so an aspect of 2
                    // gives half speed.
                    timelineAspect = PlaybackProgress.GetPhysicalAspect(PlaybackElement.Clock, model.PhysicalDuration.TotalMilliseconds);
                    if (model.FromInterval != TimeSpan.Zero)
                        PlaybackElement.Clock.Controller.SeekAlignedToLastTick(TimeSpan.FromMilliseconds(model.FromInterval.TotalMilliseconds / timelineAspect), System.Windows.Media.Animation.TimeSeekOrigin.BeginTime);
                    scale = 1 / timelineAspect;
                    SetScale(scale);
                }, e => LoggerEx.Log(e), track);

                SafeEx.Subscribe(this.ObserveMouseWheel(true), it =>
                {
                    // Each wheel event changes speed by 0.1 in the wheel's direction, whatever its
                    // magnitude. The result is clamped to 0.1 to 2, so 1.95 plus 0.1 becomes 2.
                    scale = scale + (Math.Sign(it.Delta) * 0.1);
                    scale = scale < 0.1 ? 0.1 : scale > 2 ? 2 : scale;
                    SetScale(scale);
                }, e => LoggerEx.Log(e), track);
                // The path must be an absolute URI or file path. Otherwise the constructor throws,
                // the outer catch logs it, and _currentPlay is not updated.
                Uri iconUri = new Uri(model.Path);
                bool paused = false;
                _currentPlay = model.Path;
                var media = new MediaTimeline(iconUri);
                var mClock = media.CreateClock();
                PlaybackElement.Clock = mClock;
                // Applies the speed once the element is initialized. StartWith supplies the
                // current IsInitialized value, so this fires at once if already initialized and
                // otherwise on the first Initialized event.
                SafeEx.Subscribe(Observable.Where(Observable.StartWith(Observable.Select(Observable.FromEventPattern<EventHandler, EventArgs>(h => PlaybackElement.Initialized += h, h => PlaybackElement.Initialized -= h), _ => true), new[] { PlaybackElement.IsInitialized }), i => i).Take(1),
                    __ => SetScale(scale),
                    e => LoggerEx.Log(e), track);
                // The teardown runs when the track is disposed, on the next Start of another file
                // or on unload.
                track.Add(Disposable.Create(() =>
                {
                    mClock.Controller.Stop();
                    PlaybackElement.Source = null;
                }));

                if (resume)
                {
                    // On resume, playback starts paused, and paused records this for the click
                    // toggle below.
                    PlaybackElement.Clock.Controller.Pause();
                    paused = true;
                }

                PlaybackProgress.SetStartTime(model.From);
                // PlaybackProgress tracks the new clock from the start offset and uses loaded to
                // learn when the media is open.
                track.Add(PlaybackProgress.Start(mClock, model.FromInterval, model.PhysicalDuration, model.EventsTiming, loaded).Subscribe());
                SafeEx.Subscribe(this.PlaybackProgress.ObserveMillisecond.Select(i =>
                        new FileTime(model.Path, model.From, model.PhysicalDuration, i)),
                    ft =>
                    {
                        // Converts the actual sizes to int, which truncates fractional pixels.
                        this.ScaleModel = new ScaleModel(PlaybackElement.NaturalVideoWidth, PlaybackElement.NaturalVideoHeight, (int)PlaybackElement.ActualWidth, (int)PlaybackElement.ActualHeight); 
                        Progress = ft;
                    },
                    e => LoggerEx.Log(e), track);
                SafeEx.Subscribe(this.PlaybackProgress.ObserveSelectTime, i =>
                {
                    SelectCommand?.Execute(i);
                }, e => LoggerEx.Log(e), track);
                // Only clicks above the progress band count. With ActualHeight 400 and ProgressY
                // 40, clicks with Y below 360 toggle playback.
                SafeEx.Subscribe(this.ObserveMouseLeftButtonDown(true).Where(_ => this.ActualHeight - PlaybackProgress.ProgressY > Mouse.GetPosition(this).Y), it =>
                {
                    // At the end of the media (progress 1), a click restarts from zero. Otherwise
                    // it toggles between pause and resume.
                    if (PlaybackElement.Clock.CurrentProgress == 1)
                    {
                        PlaybackElement.Clock.Controller.Seek(TimeSpan.Zero, System.Windows.Media.Animation.TimeSeekOrigin.BeginTime);
                        PlaybackElement.Clock.Controller.Begin();
                    }
                    else
                    {
                        if (paused)
                        {
                            PlaybackElement.Clock.Controller.Resume();
                            paused = false;
                        }
                        else
                        {
                            PlaybackElement.Clock.Controller.Pause();
                            paused = true;
                        }
                    }
                    // Each click resets speed to 1/timelineAspect. The wheel's scale variable
                    // keeps its previous value.
                    SetScale(1 / timelineAspect);
                }, e => LoggerEx.Log(e), track);

            }
            catch (Exception e)
            {
                // Setup failures are logged and not rethrown. Subscriptions already added stay in
                // the track until it is replaced.
                LoggerEx.Log(e);
            }
        }
    }
}
