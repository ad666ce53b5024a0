/*
 * Gives a VerticalItemsListControl a filtered, sorted view of the bound Items collection.
 * RunAction copies Items into a second collection and keeps it in step: added events are filtered
 * and appended, removed events are removed, and each change of FilterString rebuilds the copy from
 * every item. Matching runs on a private event-loop thread, while building the records and
 * changing the collection happen on the UI context during the next rendering call. All
 * subscriptions and the scheduler are collected in the returned disposable.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Linq;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Data;
using Ixnotro.Common.Ui.Control.VerticalItemsList.Controls;
using Loggers;
using PanelRecentEvents.ViewModels;
using UtilsCommon;
using UtilsDisposables;
using UtilsWpf;


namespace PanelRecentEvents.Views.Behaviors;

internal class VerticalItemsSourceFilterBehavior : ReloadBehavior<VerticalItemsListControl>
{
  public static readonly DependencyProperty ItemsProperty = PropDpEx.Register("Items");
  public static readonly DependencyProperty SortByProperty = PropDpEx.Register("SortBy");
  public static readonly DependencyProperty FilterStringProperty = PropDpEx.Register("FilterString");
  public static readonly DependencyProperty FieldNamesProperty = PropDpEx.Register("FieldNames");

  public static readonly DependencyProperty DirectionProperty = PropDpEx.Register("Direction", System.ComponentModel.ListSortDirection.Descending);

  public System.ComponentModel.ListSortDirection Direction
  {
    get => (System.ComponentModel.ListSortDirection)GetValue(DirectionProperty);
    set => SetValue(DirectionProperty, value);
  }

  public ObservableRangeCollection<EventViewModel> Items
{
    get => (ObservableRangeCollection<EventViewModel>)GetValue(ItemsProperty);
    set => SetValue(ItemsProperty, value);
  }

  public string SortBy
  {
    get => (string)GetValue(SortByProperty);
    set => SetValue(SortByProperty, value);
  }

  public ArrayList FieldNames
  {
    get => (ArrayList)GetValue(FieldNamesProperty);
    set => SetValue(FieldNamesProperty, value);
  }

  public string FilterString
  {
    get => (string)GetValue(FilterStringProperty);
    set => SetValue(FilterStringProperty, value);
  }

  public VerticalItemsSourceFilterBehavior() : base(new[] {
    ItemsProperty })
  {
  }

  protected override IDisposable RunAction()
  {
    var fields = ((ArrayList)FieldNames).OfType<string>().StartWith("CurrentName").ToArray();

    var evtLoop = new EventLoopScheduler();

    var disp = new CompositeTrack();

    disp.AddNew<SerialTrack>(new SerialTrack());

    // Starts as an unfiltered copy of every item already in Items; later changes go to this copy,
    // never to Items.
    var filteredItems = new ObservableRangeCollection<EventViewModel>(Items);

    // FilterRecords are built before the hop to evtLoop because they read dependency properties
    // and resources owned by the UI thread; only the string matching runs on the event loop, and
    // Switch follows only the newest inner sequence.
    SafeEx.Subscribe(SafeEx.Select(Items.ObserveRangeAdded
                          .Select(evnts => evnts
                                     .Select(it
                                        => new FilterRecord(it, AssociatedObject, FilterString))
                                     .ToArray())
                          .ObserveOnSafe(evtLoop),
                          arr
                             => SafeEx.Select(Observable.Return(0),
                                               _
                                             => SafeEx.Where(arr,
                                                  it => Filter(it.ToFilter,
                                                    it.Filter),
                                                r => Loggers.LoggerEx.Log(r)).ToArray(),
                                               r => Loggers.LoggerEx.Log(r))
                          .Take(1),
                          r => Loggers.LoggerEx.Log(r))
                          .Switch()
                          .ObserveOnSafe(SynchronizationContext.Current),
                          i => {
                                 // The matched batch is appended during the next rendering call,
                                 // back on the UI thread.
                                 SafeEx.Subscribe(CompositionTargetEx.ObserveRenderingCall().Take(1),
                                   _ => filteredItems.AddCollection(i.Select(e => e.Event).ToArray()),
                                        r => Loggers.LoggerEx.Log(r), disp);
                               }
                          , r => Loggers.LoggerEx.Log(r), disp);

    // Removals skip filtering: every removed item is removed from the copy, whether or not it had
    // passed the filter.
    SafeEx.Subscribe(
      Items.ObserveRangeRemoved.CombineLatestRight(Observable.Return(filteredItems),
             (items, filtered) => new { items, filtered }),
      i => i.filtered.RemoveCollection(i.items),
      r => Loggers.LoggerEx.Log(r), disp);

    // The 100 ms throttle turns fast typing into one rebuild, e.g. three keystrokes 50 ms apart
    // yield a single pass; the whole current Items list is then matched again.
    SafeEx.Subscribe(SafeEx.Select(FrameworkElementEx.FromDependencyProperty<string>(this, FilterStringProperty)
                          .Throttle(TimeSpan.FromMilliseconds(100))
                          .ObserveOnSafe(SynchronizationContext.Current)
                          .Select(_ => Items)
                          .Select(evnts => evnts.Select(it
                                   => new FilterRecord(it, AssociatedObject, FilterString))
                                .ToArray())
                          .ObserveOnSafe(evtLoop),
                          arr => SafeEx.Select(Observable
                                      .Return(0), _
                                        => SafeEx.Where(arr, it => Filter(it.ToFilter, it.Filter),
                                                  r => Loggers.LoggerEx.Log(r))
                                             .ToArray(),
                                        r => Loggers.LoggerEx.Log(r))
                                      .Take(1),
                          r => Loggers.LoggerEx.Log(r))
                          .Switch()
                          .ObserveOnSafe(SynchronizationContext.Current),
                          f => {
                                 SafeEx.Subscribe(CompositionTargetEx.ObserveRenderingCall().Take(1),
                                                  _ =>
                                                  {
                                                    // Clear and refill run in the same rendering
                                                    // callback, so the list moves to the new match set
                                                    // in one step.
                                                    filteredItems.Clear();
                                                    filteredItems.AddCollection(
                                                      f.Select(i => i.Event).ToArray());
                                                  }, r => Loggers.LoggerEx.Log(r), disp);
                               }
                          , r => Loggers.LoggerEx.Log(r), disp);

    // Sorting is set on the default view of the copy, using SortBy as a property path and
    // Direction, which defaults to Descending; both are read once per RunAction.
    var collection = (CollectionView)CollectionViewSource.GetDefaultView(filteredItems);
    collection.SortDescriptions.Add(new SortDescription(SortBy, Direction));

    AssociatedObject.ItemsSource = collection;

    // Disposing the result also disposes the event loop, ending its thread.
    disp.Add(evtLoop);

    return disp;
  }

  private class FilterRecord
  {
    public string[] ToFilter { get; }
    public string[] Filter { get; }
    public EventViewModel Event { get; }

    public FilterRecord(EventViewModel @event, FrameworkElement ctrl, string filter)
    {
      Event = @event;

      // Five searchable texts, all lower-cased: channel name, the resource text found under the
      // event-type and origin keys (null when no resource exists), rule name, and the local time
      // formatted in the current culture.
      ToFilter = new[] { @event.ChannelName?.ToLower(),
        ctrl.TryFindResource(@event.EventType)?.ToString().ToLower(),
        ctrl.TryFindResource(@event.EventOrigin)?.ToString().ToLower(),
        @event.RuleName?.ToLower(),
        @event.EventTime.ToString(System.Globalization.CultureInfo.CurrentCulture).ToLower(),
        };

      // Splitting on single spaces and dropping blanks turns "cam  intrusion" into two terms;
      // Distinct drops repeated terms.
      Filter = filter.ToLower()
        .Split(' ')
        .Where(s => !string.IsNullOrWhiteSpace(s))
        .Distinct()
        .ToArray();
    }
  }

  /// <summary>
  /// Returns true only if every term appears as a substring of at least one non-null text, checking
  /// the first term and recursing on the rest. Example: texts ["cam 1","intrusion"] with terms
  /// ["cam","intr"] match, while terms ["cam","speed"] fail at "speed".
  /// </summary>
  private bool Filter(string[] val, string[] filters)
  {
    try
    {
      var v = val.Where(i => i != null).ToArray();

      // An item whose texts are all null passes any filter, and an empty term list passes any
      // item.
      if (v.Length == 0) return true;

      var filter = filters.FirstOrDefault();

      if (filter == null) return true;

      if (v.Any(i => i.Contains(filter)))
        return Filter(v, filters.Skip(1).ToArray());
    }
    catch (Exception e)
    {
      // An exception is logged and counts as no match.
      LoggerEx.Log(e);
    }

    return false;
  }
}
