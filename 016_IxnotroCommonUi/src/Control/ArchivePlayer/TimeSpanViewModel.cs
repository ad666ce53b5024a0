/*
 * Places a marker for one time offset along a track that spans a media clock's whole duration, and
 * holds the result in the bindable X. It also carries the command that receives this offset. X
 * changes only when UpdatePosition is called.
 */
using System;
using System.Windows;
using System.Windows.Media;
using Loggers;
using UtilsWpf;

namespace Ixnotro.Common.Ui.Control.ArchivePlayer
{
    public class TimeSpanViewModel : DependencyObject
    {
        public static readonly DependencyProperty XProperty = PropDpEx.Register(o => o.X);

        public Double X
        {
            get { return (Double)GetValue(XProperty); }
            set { SetValue(XProperty, value); }
        }

        public TimeSpan TimeSpan { get; }

        public IObservableCommand<TimeSpan> SelectCommand { get; }

        public TimeSpanViewModel(TimeSpan timeSpan, IObservableCommand<TimeSpan> selectCommand)
        {
            TimeSpan = timeSpan;
            SelectCommand = selectCommand;
        }

        /// <summary>
        /// Computes X as offset ms × (width / total ms) / physAspect. For example, width 800, total
        /// 60000 ms, offset 15000 ms and physAspect 2 give 100.
        /// </summary>
        public void UpdatePosition(Double width, MediaClock clock, Double physAspect)
        {
            // The Int32 cast truncates, so a width below 1 also returns early and X keeps its old
            // value.
            if ((Int32)width == 0 || physAspect == 0) return;

            try
            {
                // If the clock's duration is not a time span, NaturalDuration.TimeSpan throws; the
                // catch below logs it and leaves X unchanged.
                var totalMs = clock.NaturalDuration.TimeSpan.TotalMilliseconds;

                if ((Int32)totalMs == 0) return;

                var ratioPos = width / totalMs;

                SetValue(XProperty, (TimeSpan.TotalMilliseconds * ratioPos) / physAspect);
            }
            catch (Exception e)
            {
                e.Log();
            }

        }
    }
}
