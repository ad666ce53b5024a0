/*
 * Caps the attached element's maximum height at one fifth of the host element's rendered height,
 * and recomputes it whenever the host is resized. RunAction subscribes to the host's size changes
 * and starts from its current size. Zero-size layouts are skipped, and the returned track ends the
 * subscription.
 */
using System;
using System.Reactive.Linq;
using System.Windows;
using Loggers;
using UtilsCommon;
using UtilsDisposables;
using UtilsWpf;

namespace Garlebex.Calibration.Views.Behaviors
{
    class ScrollHeightBehavior : ReloadBehavior<FrameworkElement>
    {
        public static readonly DependencyProperty TopHostProperty = PropDpEx.Register(nameof(TopHost));

        public FrameworkElement TopHost
        {
            get => (FrameworkElement)GetValue(TopHostProperty);
            set => SetValue(TopHostProperty, value);
        }

        public ScrollHeightBehavior() : base(TopHostProperty)
        {
        }

        protected override IDisposable RunAction()
        {
            var track = new CompositeTrack();
            this.TopHost
                .ObserveSizeChanged()
                .Select(_ => TopHost.RenderSize).StartWith(TopHost.RenderSize)
                .Where(i => i.Width > 0 && i.Height > 0)
                .Subscribe(i =>
                {
                    // For example, a host that is 600 high gives a MaxHeight of 120.
                    this.AssociatedObject.MaxHeight = i.Height / 5;
                }, e => e.Log(), track);
            return track;
        }
    }
}
