/*
 * Keeps a filtered, sorted copy of the bound Items collection and shows it as the ItemsSource of
 * the attached ItemsControl. In RunAction, added ranges are filtered on a dedicated event-loop
 * thread and appended to the copy on the UI thread. Removed ranges are taken straight out of the
 * copy. A FilterString change, throttled to 100 ms, refilters all of Items and replaces the copy.
 * FilterRecord snapshots each event's searchable text on the UI thread before the work moves off
 * it. The returned disposable ends these subscriptions and the scheduler.
 */
using Loggers;
using PanelRecentEvents.ViewModels;
using System;
using System.Collections;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using UtilsCommon;
using UtilsDisposables;
using UtilsWpf;

namespace PanelRecentEvents.Views.Behaviors
{
    class ItemsSourceFilterBehavior : ReloadBehavior<ItemsControl>
    {
        public static readonly DependencyProperty ItemsProperty = PropDpEx<ItemsSourceFilterBehavior>.Register(x => x.Items);
        public static readonly DependencyProperty SortByProperty = PropDpEx<ItemsSourceFilterBehavior>.Register(x => x.SortBy);
        public static readonly DependencyProperty FilterStringProperty = PropDpEx<ItemsSourceFilterBehavior>.Register(x => x.FilterString);
        public static readonly DependencyProperty FieldNamesProperty = PropDpEx<ItemsSourceFilterBehavior>.Register(x => x.FieldNames);
        /// <summary>
        /// Without a value set, sorting is descending.
        /// </summary>
        public static readonly DependencyProperty DirectionProperty = PropDpEx<ItemsSourceFilterBehavior>.Register(x => x.Direction, ListSortDirection.Descending);

        public ListSortDirection Direction
        {
            get { return (ListSortDirection)GetValue(DirectionProperty); }
            set { SetValue(DirectionProperty, value); }
        }

        public ObservableRangeCollection<EventViewModel> Items
        {
            get { return (ObservableRangeCollection<EventViewModel>)GetValue(ItemsProperty); }
            set { SetValue(ItemsProperty, value); }
        }

        public string SortBy
        {
            get { return (string)GetValue(SortByProperty); }
            set { SetValue(SortByProperty, value); }
        }

        public ArrayList FieldNames
        {
            get { return (ArrayList)GetValue(FieldNamesProperty); }
            set { SetValue(FieldNamesProperty, value); }
        }

        public string FilterString
        {
            get { return (string)GetValue(FilterStringProperty); }
            set { SetValue(FilterStringProperty, value); }
        }

        public ItemsSourceFilterBehavior() : base(new DependencyProperty[] {
            ItemsProperty
        }) { }

        protected override IDisposable RunAction()
        {
            var fieldnames = FieldNames.OfType<string>().StartWith("CurrentName").ToArray();

            // Single background thread that runs the filtering; it is disposed together with the
            // subscriptions.
            var scheduler = new EventLoopScheduler();

            var disp = new CompositeTrack();
            disp.AddNew<SerialTrack>(new SerialTrack());

            // The copy starts with every current item, unfiltered, and is refilled when the
            // FilterString pipeline emits.
            var filteredItems = new ObservableRangeCollection<EventViewModel>(Items);

            // Records are built before switching threads, so TryFindResource on the control runs
            // on the UI thread.
            Items.ObserveRangeAdded.Select(evnts => evnts.Select(it => new FilterRecord(it, AssociatedObject, FilterString)).ToArray())
                .ObserveOnSafe(scheduler)
                .SafeSelect(arr =>
                {
                    // Each batch becomes a one-shot inner sequence; the following Switch passes on
                    // only the newest one.
                    return Observable.Return(0).SafeSelect(a => arr.SafeWhere(it => Filter(it.ToFilter, it.Filter)).ToArray()).Take(1);
                })
                .Switch()
                .ObserveOnSafe(SynchronizationContext.Current)
                .SafeSubscribe(i =>
                {
                    // Appending waits for one notification from
                    // CompositionTargetEx.ObserveRenderingCall on the UI thread.
                    CompositionTargetEx.ObserveRenderingCall().Take(1).SafeSubscribe(_ =>
                    {
                        filteredItems.AddCollection(i.Select(e => e.Event).ToArray());
                    }, disposable: disp);
                }, disposable: disp);

            // Observable.Return yields only filteredItems, so each removed range is paired with
            // that copy.
            Items.ObserveRangeRemoved.CombineLatestRight(Observable.Return(filteredItems), (items, filtered) => new { items, filtered })
                .SafeSubscribe(i =>
                {
                    i.filtered.RemoveCollection(i.items);
                }, disposable: disp);

            // Throttle lets only the last change in a 100 ms burst of typing trigger a refilter.
            UtilsWpf.FrameworkElementEx.FromDependencyProperty<string>(this, FilterStringProperty)
                .Throttle(TimeSpan.FromMilliseconds(100))
                .ObserveOnSafe(SynchronizationContext.Current)
                .Select(a => Items)
                .Select(evnts => evnts.Select(it => new FilterRecord(it, AssociatedObject, FilterString)).ToArray())
                .ObserveOnSafe(scheduler)
                .SafeSelect(arr =>
                {
                    return Observable.Return(0).SafeSelect(a => arr.SafeWhere(it => Filter(it.ToFilter, it.Filter)).ToArray()).Take(1);
                })
                .Switch()
                .ObserveOnSafe(SynchronizationContext.Current)
                .SafeSubscribe(f =>
                {
                    CompositionTargetEx.ObserveRenderingCall().Take(1).SafeSubscribe(_ =>
                    {
                        // Clearing first makes the copy hold exactly the items that match the new
                        // filter.
                        filteredItems.Clear();
                        filteredItems.AddCollection(f.Select(i => i.Event).ToArray());
                    }, disposable: disp);
                }, disposable: disp);

            // Sorting is applied to the default view of the copy, using SortBy as the property
            // name and Direction as read during this run.
            var collectionViewSource = (CollectionView)CollectionViewSource.GetDefaultView(filteredItems);
            collectionViewSource.SortDescriptions.Add(new SortDescription(SortBy, Direction));

            AssociatedObject.ItemsSource = collectionViewSource;

            disp.Add(scheduler);

            return disp;
        }

        /// <summary>
        /// Lowercased snapshot of an event's fields and of the split search terms, so the
        /// background filter reads no control state.
        /// </summary>
        private class FilterRecord
        {
            public string[] ToFilter { get; }

            public string[] Filter { get; }

            public EventViewModel Event { get; }

            public FilterRecord(EventViewModel @event, FrameworkElement ctrl, string filter)
            {
                Event = @event;
                // Type and origin go through resource lookup and are null when no resource
                // matches; the time uses the current culture.
                ToFilter = new string[]
                {
                        @event.ChannelName?.ToLower(),
                        ctrl.TryFindResource(@event.EventType)?.ToString().ToLower(),
                        ctrl.TryFindResource(@event.EventOrigin)?.ToString().ToLower(),
                        @event.RuleName?.ToLower(),
                        @event.EventTime.ToString(CultureInfo.CurrentCulture).ToLower()
                };
                // Splits on spaces, drops blanks and duplicates: "Gate  gate north" gives ["gate",
                // "north"].
                Filter = filter.ToLower().Split(' ').Where(s => !string.IsNullOrWhiteSpace(s)).Distinct().ToArray();
            }
        }

        /// <summary>
        /// AND match: every term must be a substring of some non-null field. Example: fields ["cam
        /// 1", "motion"] with terms ["cam", "mot"] match "cam", recurse on ["mot"], match, recurse
        /// on [] and return true.
        /// </summary>
        private bool Filter(string[] val, string[] filters)
        {
            try
            {
                var stringVal = val.Where(i => i != null).ToArray();
                // An event with no text at all always passes.
                if (stringVal.Length == 0)
                    return true;

                var filter = filters.FirstOrDefault();
                // Running out of terms means every term matched.
                if (filter == null)
                    return true;

                if (stringVal.Any(i => i.Contains(filter)))
                    return Filter(stringVal, filters.Skip(1).ToArray());
            }
            catch (Exception e)
            {
                // Any exception is logged and the event is treated as not matching.
                LoggerEx.Log(e);
            }
            return false;
        }

    }
}
