using System;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using System.Windows.Media;
using System.Windows.Media.Animation;
using Loggers;
using UtilsDisposables;
using UtilsWpf;

namespace Ixnotro.Common.Ui.Control.ArchivePlayer
{
    public partial class PlaybackProgress
    {
        /// <summary>
        /// Follows the clock while subscribed: on every rendered frame it pushes the played
        /// milliseconds, the wall-clock time and the bar position; once the media has opened it
        /// lays out the event markers. A click on the bar or on a marker seeks the clock and
        /// publishes the chosen time. The media position fromInterval is the start time set by
        /// SetStartTime.
        /// </summary>
        public IObservable<Unit> Start(MediaClock clock, TimeSpan fromInterval, TimeSpan physicalDuration, TimeSpan[] eventsTiming, IObservable<Unit> loaded)
        {
            return Observable.Create<Unit>(o =>
            {
                var track = new CompositeTrack();
                PhysicalDuration = physicalDuration;
                var aspect = GetPhysicalAspect(clock, physicalDuration.TotalMilliseconds);

                SafeEx.Subscribe(loaded.Take(1), _ =>
                {
                    TimeStamps.ReplaceCollection((eventsTiming ?? new TimeSpan[0]).Select(t => new TimeSpanViewModel(t, SelectEventCommand)));
                    o.OnNext(Unit.Default);
                }, e => e.Log(), track);

                SafeEx.Subscribe(CompositionTargetEx.ObserveRenderingCall(), _ =>
                {
                    var physMs = (clock.CurrentTime ?? TimeSpan.Zero).TotalMilliseconds * aspect;
                    ProgressTime = _startTime + TimeSpan.FromMilliseconds(physMs - fromInterval.TotalMilliseconds);
                    _subjMillisecond.OnNext(physMs);
                    if (!clock.NaturalDuration.HasTimeSpan || clock.NaturalDuration.TimeSpan.TotalMilliseconds <= 0)
                        return;
                    // The bar is as wide as the control; 1 is its lowest x, as in SeekToMouse.
                    ProgressX = Math.Max(1, ActualWidth * (physMs / aspect) / clock.NaturalDuration.TimeSpan.TotalMilliseconds);
                    foreach (var stamp in TimeStamps)
                        stamp.UpdatePosition(ActualWidth, clock, aspect);
                }, e => e.Log(), track);

                SafeEx.Subscribe(this.ObserveMouseLeftButtonDown(true), _ =>
                {
                    SeekToMouse(clock);
                    PublishSelected(clock, fromInterval, aspect);
                }, e => e.Log(), track);

                SafeEx.Subscribe(SelectEventCommand, ts =>
                {
                    clock.Controller?.SeekAlignedToLastTick(TimeSpan.FromMilliseconds(ts.TotalMilliseconds / aspect), TimeSeekOrigin.BeginTime);
                    PublishSelected(clock, fromInterval, aspect);
                }, e => e.Log(), track);

                return track;
            });
        }

        private void PublishSelected(MediaClock clock, TimeSpan fromInterval, double aspect)
        {
            var physMs = (clock.CurrentTime ?? TimeSpan.Zero).TotalMilliseconds * aspect;
            _subjSelectTime.OnNext(_startTime + TimeSpan.FromMilliseconds(physMs - fromInterval.TotalMilliseconds));
        }
    }
}
