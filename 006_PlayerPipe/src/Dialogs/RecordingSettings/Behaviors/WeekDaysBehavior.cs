/*
 * Reorders the WeekDayViewModel items so that the week starts on the current culture's first day.
 * Any day without a matching view model is left out.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reactive.Disposables;
using System.Windows;
using System.Windows.Controls;
using Ixnotro.Common.Types;
using Player.Pipe.Dialogs.RecordingSettings.ViewModels;
using UtilsDisposables;
using UtilsWpf;


namespace Player.Pipe.Dialogs.RecordingSettings.Behaviors
{
    internal class WeekDaysBehavior : ReloadBehavior<ItemsControl>
    {
        #region DPs

        public ICollection<WeekDayViewModel> ItemsSource
        {
            get => (ICollection<WeekDayViewModel>)GetValue(ItemsSourceProperty);
            set => SetValue(ItemsSourceProperty, value);
        }

        public static readonly DependencyProperty ItemsSourceProperty = PropDpEx.Register(nameof(ItemsSource));

        #endregion

        public WeekDaysBehavior():
            base(ItemsSourceProperty)
        {
        }

        protected override IDisposable RunAction()
        {
            var firstWeekDay = CultureInfo.CurrentCulture.DateTimeFormat.FirstDayOfWeek;
            // Adds offsets 0–6 to the first day and wraps values of 7 or more by subtracting 7.
            // For example, a first day of 1 gives 1, 2, 3, 4, 5, 6, 0.
            var weekDays = Enumerable.Range(0, 7)
                .Select(i => (int)firstWeekDay + i)
                .Select(i => i >= 7 ? (WeekDays)(i - 7) : (WeekDays)i)
                .ToArray();

            // Each day takes the first item with that Day; a null ItemsSource or an unmatched day
            // gives null, which the Where below removes.
            AssociatedObject.ItemsSource = weekDays
                .Select(
                    i => ItemsSource?.FirstOrDefault(s => s.Day == i),
                    e =>
                    {
                        Loggers.LoggerEx.Log(e);
                    })
                .Where(it => it != null)
                .ToList();

            // Nothing was subscribed, so there is nothing to release.
            return Disposable.Empty;
        }
    }
}
