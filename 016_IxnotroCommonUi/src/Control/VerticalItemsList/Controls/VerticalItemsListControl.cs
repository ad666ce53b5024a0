/*
 * A virtualized vertical list that draws only the items inside the viewport, reusing a pool of
 * VerticalItemControl instances placed on a canvas. On Loaded it finds the PART_HOST canvas and
 * PART_SCROLL scrollbar in the template and starts a session of reactive subscriptions. Item
 * snapshots, control size and scroll offset are combined to compute which items are visible and
 * where. A per-frame rendering callback then applies positions, width, height and the selection
 * flag. Unloaded or application exit disposes the session.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using Loggers;
using UtilsCommon;
using UtilsDisposables;
using UtilsWpf;



namespace Ixnotro.Common.Ui.Control.VerticalItemsList.Controls
{
    public class VerticalItemsListControl : System.Windows.Controls.Control
    {
        public static readonly DependencyProperty ItemsSourceProperty =
            PropDpEx.Register(nameof(ItemsSource));

        public static readonly DependencyProperty ItemHeightProperty =
            PropDpEx.Register<double>(nameof(ItemHeight), 40);

        public static readonly DependencyProperty InfoProperty =
            PropDpEx.Register(nameof(Info));

        /// <summary>
        /// Toggled by Select and read on every rendered frame to mark the matching control as
        /// selected.
        /// </summary>
        private IListItem _selection;

        /// <summary>
        /// The control pool: each key is a control on Host, and its value is the item it shows or
        /// null when the slot is free for reuse.
        /// </summary>
        private readonly Dictionary<VerticalItemControl, IListItem> _visibleItems = new Dictionary<VerticalItemControl, IListItem>();
        private IDisposable _sessionDisposable;

        /// <summary>
        /// BehaviorSubject replays the latest offset, starting at 0, so the combined layout stream
        /// can fire before any scrolling happens.
        /// </summary>
        ISubject<double> subjScroll = new BehaviorSubject<double>(0);

        public double ItemHeight
        {
            get { return (double)GetValue(ItemHeightProperty); }
            set { SetValue(ItemHeightProperty, value); }
        }

        public CollectionView ItemsSource
        {
            get { return (CollectionView)GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }

        public string Info
        {
            get { return (string)this.GetValue(InfoProperty); }
            set { this.SetValue(InfoProperty, value); }
        }

        private Canvas Host { get; set; }
        private ScrollBar Scroller { get; set; }

        public VerticalItemsListControl()
        {
            // Placeholder session so Release has something to dispose if Unloaded arrives before
            // the first Loaded.
            _sessionDisposable = new SerialTrack();

            Host = new Canvas();
            Scroller = new ScrollBar();

            this.Loaded += OnLoaded;
            this.Unloaded += OnUnloaded;
        }

        void OnUnloaded(object sender, RoutedEventArgs e)
        {
            Application.Current.Exit -= Current_Exit;

            Release();
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            // Exit is unsubscribed in OnUnloaded, so the session is also disposed if the
            // application shuts down while the list is still loaded.
            Application.Current.Exit += Current_Exit;

            ClipToBounds = true;

            Host = Template.FindName("PART_HOST", this) as Canvas;
            Scroller = Template.FindName("PART_SCROLL", this) as ScrollBar;

            // Ends any earlier session first, so a repeated Loaded never runs two sets of
            // subscriptions.
            Release();

            _sessionDisposable = Start();
        }

        private void Current_Exit(object sender, ExitEventArgs e)
        {
            Release();
        }

        private void Release()
        {
            _sessionDisposable?.Dispose();
            _sessionDisposable = null;
        }

        public void Scroll(double val)
        {
            // The argument is a relative delta, clamped to 0..Maximum; for example Value 30,
            // Maximum 100 and val 90 give 100.
            val = Math.Min(Scroller.Maximum, Math.Max(0, Scroller.Value + val));
            Scroller.SetValue(RangeBase.ValueProperty, val);
            subjScroll.OnNext(val);
        }

        private IDisposable Start()
        {
            var c = new CompositeTrack();

            // User drags on the scrollbar feed the same offset stream as wheel and programmatic
            // scrolling.
            Scroller.ObserveScrollChanged()
                .Select(i => i.NewValue)
                .StartWith(0)
                .Subscribe(i => { subjScroll.OnNext(i); }, e => LoggerEx.Log(e), c);

            var subjItems = new Subject<IListItem[]>();

            // Zero-sized layouts are ignored, and the current actual size is emitted first so the
            // combination starts right away.
            var size = this.ObserveSizeChanged().Where(i => i.NewSize.Width > 0 && i.NewSize.Height > 0)
                .Select(i => i.NewSize)
                .StartWith(new Size(ActualWidth, ActualHeight));

            // Switch follows only the newest CollectionView; each collection change produces a
            // fresh array of its IListItem entries, while a null source emits nothing.
            this.FromDependencyProperty<CollectionView>(ItemsSourceProperty)
                .StartWith(ItemsSource)
                .Select(i =>
                {
                    if (i == null)
                    {
                        return Observable.Empty<IListItem[]>();
                    }

                    return i.ObserveCollectionChanged()
                        .Select(a => ItemsSource.OfType<IListItem>().ToArray()).StartWith(ItemsSource?.OfType<IListItem>().ToArray() ?? new IListItem[0]);
                })
                .Switch()
                .CombineLatest(size, (i, s) => i)
                .Subscribe(i =>
                {
                    // Scroll range is the total content height minus the viewport: 50 items × 40 −
                    // 300 gives 1700, and a list that fits gives 0.
                    var h = Math.Max(0, i.Length * ItemHeight - ActualHeight);
                    Scroller.Maximum = h;

                    // Pulls the current offset back into range when the list shrinks.
                    Scroller.SetValue(RangeBase.ValueProperty, Math.Min(h, Scroller.Value));

                    subjItems.OnNext(i);
                }, e => LoggerEx.Log(e), c);

            // Time of the previous wheel notch, used to speed up fast wheel spins.
            var last = DateTime.UtcNow;

            this.ObserveMouseWheel(true)
                .Subscribe(e =>
                {
                    var dt = (DateTime.UtcNow - last).TotalMilliseconds;
                    last = DateTime.UtcNow;

                    // The step is inversely proportional to the time between notches: 150 ms gives
                    // 8 px, 15 ms gives 80 px. A positive Delta scrolls up, and a zero interval
                    // yields an infinite step that the clamp below turns into 0 or Maximum.
                    var val = Math.Sign(e.Delta) * (-8d * (150d / dt)) + Scroller.Value;
                    val = Math.Min(Scroller.Maximum, Math.Max(0, val));
                    Scroller.SetValue(RangeBase.ValueProperty, val);
                    subjScroll.OnNext(val);
                }, e => LoggerEx.Log(e), c);


            // The scroll argument is ignored; the scrollbar's current Value is read instead.
            subjItems.CombineLatest(subjScroll, size, (ims, scroll, size) => new
            {
                items = ims,
                scroll = Scroller.Value,
                size = size,
            }).Subscribe(it =>
            {
                // Each item's top is index × ItemHeight − offset. Items wholly above are skipped
                // and taking stops at the viewport bottom. With offset 100, height 40 and viewport
                // 300, indices 2 (at −20) through 9 (at 260) are kept.
                var pos = it.items.Select((i, c) => new ItemPosRecord(i, c * ItemHeight - it.scroll),
                    e => LoggerEx.Log(e)).SkipWhile(i => i.Position + ItemHeight < 0).TakeWhile(i => i.Position < ActualHeight).ToArray();


                var ft = _visibleItems.UpdateJoinByRef(pos, i => i.Value, i => i.Item);

                // Items leaving view keep their control: it is cleared, collapsed and parked above
                // the top, and its slot is marked free.
                ft.ToRemove.ForEach(i =>
                    {
                        if (_visibleItems.Any(val => val.Value == i.Value))
                        {
                            var m = _visibleItems.FirstOrDefault(val => val.Value == i.Value);
                            m.Key.SetValue(FrameworkElement.DataContextProperty, null);
                            m.Key.SetValue(VisibilityProperty, Visibility.Collapsed);

                            m.Key.SetPos(-10, -ItemHeight);
                            _visibleItems[m.Key] = null;
                        }

                    }, e => LoggerEx.Log(e));

                ft.ToAdd.ForEach(i =>
                    {
                        VerticalItemControl d;

                        // A new control is created only when no slot is free. The pool therefore
                        // grows to the largest visible count and does not shrink during a session.
                        if (_visibleItems.All(val => val.Value != null))
                        {
                            d = new VerticalItemControl(Select);

                            _visibleItems.Add(d, i.Item);
                            Host.Children.Add(d);
                        }
                        else
                        {
                            var f = _visibleItems.FirstOrDefault(val => val.Value == null);
                            d = f.Key;
                            _visibleItems[f.Key] = i.Item;
                        }

                        d.SetPos(0, i.Position);
                        d.SetValue(FrameworkElement.DataContextProperty, i.Item);

                        d.SetValue(VisibilityProperty, Visibility.Visible);
                        // Info reports the current pool size.
                        SetValue(InfoProperty, _visibleItems.Count.ToString());

                    }, e => LoggerEx.Log(e));

                // Items that stay visible keep their control and only get a new position.
                ft.Common.ForEach(i =>
                    {
                        i.Item1.Key.SetPos(0, i.Item2.Position);
                        i.Item1.Key.SetValue(VisibilityProperty, Visibility.Visible);
                    }, e => LoggerEx.Log(e));
            }, e => LoggerEx.Log(e), c);


            // Each frame copies PositionY into Canvas.Top and sizes every pooled control to the
            // full width minus the scrollbar, including parked ones.
            CompositionTargetEx.ObserveRenderingCall().Subscribe(a =>
            {
                var width = Math.Max(0, ActualWidth - Scroller.ActualWidth);


                _visibleItems.ForEach(i =>
                    {
                        i.Key.SetValue(VerticalItemControl.SelectedProperty, i.Value == _selection);
                        i.Key.SetValue(Canvas.TopProperty, i.Key.PositionY);
                        i.Key.Width = width;
                        i.Key.Height = ItemHeight;
                    }, e => LoggerEx.Log(e)
                );
            }, e => LoggerEx.Log(e), c);

            // Disposing this composite ends every subscription of the session.
            return c;
        }

        /// <summary>
        /// Passed to each pooled control as its callback; choosing the already selected item clears
        /// the selection.
        /// </summary>
        void Select(object obj)
        {
            var sel = obj as IListItem;
            _selection = _selection == sel ? null : sel;
        }

        /// <summary>
        /// Pairs an item with its top offset relative to the viewport.
        /// </summary>
        private class ItemPosRecord
        {
            public IListItem Item { get; }
            public double Position { get; }

            public ItemPosRecord(IListItem item, double position)
            {
                Item = item;
                Position = position;
            }
        }

    }
}
