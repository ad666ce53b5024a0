/*
 * A view model built on DependencyObject that exposes DatabaseLifetimeDays as a dependency
 * property; Start returns an empty result stream, so nothing is ever emitted.
 */
using System;
using System.Windows;
using System.Reactive;
using System.Reactive.Linq;
using UtilsWpf;
using static UtilsWpf.PropDpEx;

namespace Ixnotro.Core.Ui.Settings.ViewModels
{
    internal class CoreSettingsViewModel : DependencyObject
    {
        public static readonly DependencyProperty DatabaseLifetimeDaysProperty =
            PropDpEx.Register(nameof(DatabaseLifetimeDays));

        public int DatabaseLifetimeDays
        {
            // The unboxing cast throws if the stored value is not an int, for example null.
            get => (int) GetValue(DatabaseLifetimeDaysProperty);
            set => SetValue(DatabaseLifetimeDaysProperty, value);
        }

        private void Match(Unit cancel)
        {
        }

        internal IObservable<Results.CoreSettingsViewModel.Result> Start()
        {
            return Observable.Empty<Results.CoreSettingsViewModel.Result>();
        }
    }
}
