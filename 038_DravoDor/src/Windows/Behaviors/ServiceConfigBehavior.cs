/*
 * Two behaviors let a grid splitter resize an element and save the new size as a fraction of a
 * total size. The height behavior waits until the element is loaded. On each drag it computes a
 * new height, clamps it, applies it at once and saves the fraction through the panel config
 * manager after dragging pauses. The width behavior does the same for width, with no wait for
 * loading. Each behavior also reads the saved config once and applies its fraction times the
 * total. The config manager and every subscription live in one CompositeTrack, so disposing the
 * returned object ends them all.
 */
using System;
using System.Reactive.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using DravoDor.Configs.PanelServiceChannelsConfig;
using Loggers;
using UtilsCommon;
using UtilsDisposables;
using UtilsWpf;

namespace DravoDor.Windows.Behaviors
{
    class ServiceConfigBehavior : ReloadBehavior<FrameworkElement>
    {
        public static readonly DependencyProperty TotalHeightProperty =
            PropDpEx.Register(nameof(TotalHeight));

        public double TotalHeight
        {
            get => (double) GetValue(TotalHeightProperty);
            set => SetValue(TotalHeightProperty, value);
        }

        public static readonly DependencyProperty HSplitterProperty =
            PropDpEx.Register(nameof(HSplitter));

        public GridSplitter HSplitter
        {
            get => (GridSplitter) GetValue(HSplitterProperty);
            set => SetValue(HSplitterProperty, value);
        }

        public ServiceConfigBehavior() : base(TotalHeightProperty)
        {
        }

        protected override IDisposable RunAction()
        {
            // disp owns the config manager and every subscription made below, so disposing the
            // returned value tears down the whole setup.
            var disp = new CompositeTrack();
            var conf = disp.AddNew(ServicePanelConfigManager.Get());

            // StartWith(IsLoaded) with Where and Take(1) fires exactly once: at once if the
            // element is already loaded, otherwise on its first Loaded event. Without StartWith,
            // an element that is already loaded would never be set up.
            AssociatedObject.ObserveLoaded()
                .Select(_ => true, e => e.Log())
                .StartWith(AssociatedObject.IsLoaded)
                .Where(i => i)
                .Take(1)
                .Subscribe(__ =>
                {
                    // Each drag is paired with the latest TotalHeight; a TotalHeight change alone
                    // emits nothing.
                    HSplitter
                        .ObserveDragDelta()
                        .WithLatestFrom(this
                                .FromDependencyProperty<double>(TotalHeightProperty)
                                .StartWith(TotalHeight),
                            (i, _) => i)
                        .Select(i =>
                        {
                            // Dragging up gives a negative VerticalChange, which enlarges the
                            // element. For example, ActualHeight 400 and VerticalChange -50 give
                            // 450; with TotalHeight 1000 the fraction is 0.45.
                            var size = AssociatedObject.ActualHeight - i.VerticalChange;
                            // The minimum of 240 is applied first and TotalHeight second, so a
                            // TotalHeight below 240 wins and caps the size.
                            size = size < 240 ? 240 : size;
                            size = size > TotalHeight ? TotalHeight : size;
                            var val = size/TotalHeight;
                            // Height is applied on every drag step so the layout follows the
                            // pointer; only saving the fraction is throttled.
                            AssociatedObject.SetValue(FrameworkElement.HeightProperty, size);
                            return val;
                        }, e => e.Log())
                        .Throttle(TimeSpan.FromMilliseconds(200))
                        .Subscribe(d =>
                        {
                            // Because of the Throttle, only the last fraction is saved, once drag
                            // events have paused for 200 ms.
                            conf.SetHeight(d);
                        }, e => e.Log(), disp);

                    // Take(1) applies the saved fraction only once, when setup runs. Later config
                    // changes, including those written by SetHeight, do not resize the element.
                    // SynchronizationContext.Current is captured inside the Loaded callback.
                    conf
                        .ObserveConfig
                        .Select(it => it.Current)
                        .ObserveOnSafe(SynchronizationContext.Current, 10)
                        .Take(1)
                        .Subscribe(val =>
                        {
                            // For example, Size 0.45 and TotalHeight 1000 give 450. The 240
                            // minimum used while dragging is not applied here.
                            var size = TotalHeight*val.Size;
                            AssociatedObject.SetValue(FrameworkElement.HeightProperty, size);
                        }, e => e.Log(), disp);
                }, e => e.Log(), disp);

            return disp;
        }
    }

    class ServiceConfigWidthBehavior : ReloadBehavior<FrameworkElement>
    {
        public static readonly DependencyProperty TotalWidthProperty =
            PropDpEx.Register(nameof(TotalWidth));

        public double TotalWidth
        {
            get => (double) GetValue(TotalWidthProperty);
            set => SetValue(TotalWidthProperty, value);
        }

        public static readonly DependencyProperty VSplitterProperty =
            PropDpEx.Register(nameof(VSplitter));

        public GridSplitter VSplitter
        {
            get => (GridSplitter) GetValue(VSplitterProperty);
            set => SetValue(VSplitterProperty, value);
        }

        public ServiceConfigWidthBehavior():base(TotalWidthProperty)
        {
        }

        protected override IDisposable RunAction()
        {
            // Same ownership as the height behavior: the config manager and both subscriptions are
            // disposed together with the returned value.
            var disp = new CompositeTrack();
            var conf = disp.AddNew(ServicePanelConfigManager.Get());

            // Unlike the height behavior, this subscribes straight away, without waiting for
            // Loaded, so VSplitter must already be set when RunAction runs.
            VSplitter
                .ObserveDragDelta()
                .Select(i =>
                {
                    var size = AssociatedObject.ActualWidth - i.HorizontalChange;
                    // The width is clamped to between 0 and TotalWidth. For example, ActualWidth
                    // 300, HorizontalChange 20 and TotalWidth 1000 give 280 and a fraction of
                    // 0.28.
                    size = Math.Min(Math.Max(size, 0), TotalWidth);
                    var val = size/TotalWidth;
                    AssociatedObject.SetValue(FrameworkElement.WidthProperty, size);
                    return val;
                }, e => e.Log())
                .Throttle(TimeSpan.FromMilliseconds(200))
                .Subscribe(d =>
                {
                    conf.SetEventsWidth(d);
                }, e => e.Log(), disp);

            // SynchronizationContext.Current is captured when RunAction runs. Take(1) applies the
            // saved EventsSize only once.
            conf
                .ObserveConfig
                .Select(it => it.Current)
                .ObserveOnSafe(SynchronizationContext.Current, 10)
                .Take(1)
                .Subscribe(val =>
                {
                    // For example, EventsSize 0.28 and TotalWidth 1000 give a width of 280.
                    var size = TotalWidth*val.EventsSize;
                    AssociatedObject.SetValue(FrameworkElement.WidthProperty, size);
                }, e => e.Log(), disp);

            return disp;
        }
    }
}
