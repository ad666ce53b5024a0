/*
 * Flashes a Border's background for an item created moments ago. When CreationTime is within two
 * seconds of now, the background alternates between HighlightBrush and its original brush every
 * 500 ms for ten ticks, then that original is restored.
 */
using System;
using System.Reactive;
using System.Reactive.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using UtilsDisposables;
using UtilsWpf;
using Loggers;

namespace PanelDevices.Views.Behaviors
{
    internal class ItemFlashBehavior: ReloadBehavior<Border>
    {
        public static readonly DependencyProperty CreationTimeProperty = PropDpEx.Register<DateTime, ItemFlashBehavior>();
        public static readonly DependencyProperty HighlightBrushProperty = PropDpEx.Register<Brush, ItemFlashBehavior>();

        public Brush HighlightBrush
        {
            get => (Brush) GetValue(HighlightBrushProperty);
            set => SetValue(HighlightBrushProperty, value);
        }
        public DateTime CreationTime
        {
            get => (DateTime) GetValue(CreationTimeProperty);
            set => SetValue(CreationTimeProperty, value);
        }

        public ItemFlashBehavior() : base(CreationTimeProperty)
        {
        }

        protected override IDisposable? RunAction()
        {
            var disposables = new CompositeTrack();
            // Duration makes the check absolute, so a CreationTime up to two seconds ahead also
            // flashes; older items get an empty CompositeTrack.
            if ((DateTime.UtcNow - CreationTime).Duration() > TimeSpan.FromSeconds(2))
                return disposables;
            var originBgrnd = AssociatedObject.Background;
            // Even ticks show the highlight and odd ones the original, so ticks 0, 2, 4, 6 and 8
            // highlight over about five seconds. Finally sits before Take, so it runs when Take
            // ends or the track is disposed, leaving the original brush.
            SafeEx.Subscribe(
                SafeEx.Select(
                        Observable.Interval(TimeSpan.FromMilliseconds(500))
                            .ObserveOn(SynchronizationContext.Current),
                        (_, c) => c%2 == 0 ? HighlightBrush : originBgrnd,
                        e => LoggerEx.Log(e))
                    .Finally(() => AssociatedObject.Background = originBgrnd)
                    .Take(10),
                br => { AssociatedObject.Background = br; }, 
                e => LoggerEx.Log(e),
                disposables);

            return disposables;
        }
    }
}
