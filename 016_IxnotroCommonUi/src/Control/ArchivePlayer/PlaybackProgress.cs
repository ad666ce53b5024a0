/*
 * WPF control that holds playback progress as dependency properties and exposes two subjects as
 * observables for subscribers. The constructor creates the subjects, the command and the timestamp
 * collection, and sets ProgressTime to the given start time. SeekToMouse maps the mouse's
 * horizontal position across the control's width to the same fraction of a media clock's natural
 * duration, then seeks the clock there. The aspect helpers return a constant.
 */
using System;
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Windows;
using UtilsDisposables;
using UtilsWpf;
using UtilsCommon;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using Loggers;
using UtilsDisposables;

namespace Ixnotro.Common.Ui.Control.ArchivePlayer
{
    public partial class PlaybackProgress : System.Windows.Controls.Control
    {
        /// <summary>
        /// Set by the constructor and by SetStartTime; changing it later does not update
        /// ProgressTime.
        /// </summary>
        private DateTime _startTime;


        private ISubject<double> _subjMillisecond;
        private readonly ISubject<DateTime> _subjSelectTime;

        public PlaybackProgress(DateTime startTime)
        {
            _subjMillisecond = new Subject<double>();

            _startTime = startTime;
            ProgressTime = _startTime;

            TimeStamps = new ObservableRangeCollection<TimeSpanViewModel>();
            _subjSelectTime = new Subject<DateTime>();
            SelectEventCommand = new SubjectCommand<TimeSpan>();
        }

        private IObservableCommand<TimeSpan> SelectEventCommand { get; }

        public TimeSpan PhysicalDuration
        {
            get => (TimeSpan)GetValue(PhysicalDurationProperty);
            set => SetValue(PhysicalDurationProperty, value);
        }


        public DateTime ProgressTime
        {
            get => (DateTime)GetValue(ProgressTimeProperty);
            set => SetValue(ProgressTimeProperty, value);
        }


        public double ProgressX
        {
            get => (double)GetValue(ProgressXProperty);
            set => SetValue(ProgressXProperty, value);
        }


        public double ProgressY
        {
            get => (double)GetValue(ProgressYProperty);
            set => SetValue(ProgressYProperty, value);
        }


        /// <summary>
        /// Callers subscribe here; emitting values stays private to this class.
        /// </summary>
        public IObservable<DateTime> ObserveSelectTime => _subjSelectTime;


        public IObservable<double> ObserveMillisecond => _subjMillisecond;

        public ObservableRangeCollection<TimeSpanViewModel> TimeStamps { get; }


        /// <summary>
        /// ProgressX is registered with 1.0 and ProgressY with 35.0 as the values passed to
        /// PropDpEx.Register.
        /// </summary>
        public static readonly DependencyProperty ProgressXProperty =
            PropDpEx.Register<double>(nameof(ProgressX), 1.0);

        public static readonly DependencyProperty ProgressYProperty = PropDpEx.Register<double>(
            nameof(ProgressY), 35.0);

        public static readonly DependencyProperty ProgressTimeProperty =
            PropDpEx.Register(nameof(ProgressTime));

        public static readonly DependencyProperty PhysicalDurationProperty =
            PropDpEx.Register(nameof(PhysicalDuration));

        public void SetStartTime(DateTime start)
        {
            _startTime = start;
        }

        /// <summary>
        /// Forwards to GetPhysicalAspect, so it returns 1.0 whatever the clock and millisecond
        /// arguments are.
        /// </summary>
        public static double GetPhysicalAspectForProgress(MediaClock clock, double physMsec)
        {
            return GetPhysicalAspect(clock, physMsec);
        }
        public static double GetPhysicalAspect(MediaClock clock, double physMsec)
        {
            return 1.0;
        }

        private void SeekToMouse(MediaClock clock)
        {
            // Without a controller there is nothing to seek, so it returns quietly.
            if (clock?.Controller == null) return;
            var x = Mouse.GetPosition(this).X;
            // Clamping keeps x at least 1, so the division below is never by zero, and at most
            // ActualWidth - 1, so the target stays inside the media.
            x = x < 1 ? 1 : x > ActualWidth - 1 ? ActualWidth - 1 : x;

            var xWidthRatio = ActualWidth / x;

            // An Automatic or Forever duration has no TimeSpan, so there is no length to scale
            // against.
            if (!clock.NaturalDuration.HasTimeSpan) return;
            // Dividing by ActualWidth / x equals multiplying by x / ActualWidth; for example,
            // width 200 and x 50 give a ratio of 4, and an 80000 ms duration gives a 20000 ms
            // target.
            var msec = TimeSpan.FromMilliseconds(clock.NaturalDuration.TimeSpan.TotalMilliseconds / xWidthRatio);
            clock.Controller.SeekAlignedToLastTick(msec, TimeSeekOrigin.BeginTime);
        }
    }
}
