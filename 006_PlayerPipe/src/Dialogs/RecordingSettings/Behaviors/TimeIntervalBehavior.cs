using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Disposables;
using System.Windows;
using System.Windows.Controls;
using Player.Pipe.Dialogs.RecordingSettings.ViewModels;
using UtilsCommon;
using UtilsDisposables;
using UtilsWpf;


namespace Player.Pipe.Dialogs.RecordingSettings.Behaviors
{
    /// <summary>
    /// Wraps each interval in a LinkedTimeInterval, links each to its neighbours, and binds the
    /// linked list to the ItemsControl.
    /// </summary>
    internal class TimeIntervalBehavior : ReloadBehavior<ItemsControl>
    {
        #region DPs

        public ICollection<TimeIntervalViewModel> ItemsSource
        {
            get => (ICollection<TimeIntervalViewModel>)GetValue(ItemsSourceProperty);
            set => SetValue(ItemsSourceProperty, value);
        }

        public static readonly DependencyProperty ItemsSourceProperty = PropDpEx.Register(nameof(ItemsSource));

        #endregion

        public TimeIntervalBehavior():
            base(ItemsSourceProperty)
        {
        }

        protected override IDisposable RunAction()
        {
            var timeItems = ItemsSource.Select(it => new LinkedTimeInterval(it)).ToList();
            // Builds a (prev, current, next) triple for every middle item. Then a head triple is
            // placed in front and a tail triple is added behind. Example: for A,B,C,D the triples
            // are (null,A,B), (A,B,C), (B,C,D), (C,D,null).
            var list = timeItems.Zip(
                    timeItems.Skip(1).Zip(timeItems.Skip(2), (c, n) => new { current = c, next = n }),
                    (p, n) => new { prev = p, n.current, n.next })
                .StartWith(new { prev = (LinkedTimeInterval)null, current = timeItems.FirstOrDefault(), next = timeItems.Skip(1).FirstOrDefault() })
                .ToList();
            // Its prev is the current of the last triple built so far. With a single item the head
            // triple already covers it, so no tail triple is added.
            if (timeItems.Count > 1)
                list.Add(new { prev = list.LastOrDefault()?.current, current = timeItems.LastOrDefault(), next = (LinkedTimeInterval)null });

            var rows = list
                .Select(it =>
                {
                    it.current.SetPrev(it.prev);
                    it.current.SetNext(it.next);
                    return it.current;
                }, e =>
                {
                    Loggers.LoggerEx.Log(e);
                })
                .ToList();

            // One pass is enough, because ValidateRow finds the row head by itself; an empty source
            // has no row to validate.
            rows.FirstOrDefault()?.ValidateRow();

            AssociatedObject.ItemsSource = rows;
            // Nothing is subscribed, so there is nothing to release.
            return Disposable.Empty;
        }
    }
}
