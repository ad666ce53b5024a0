namespace Ixnotro.Common.Ui.Behaviors
{
    using System;
    using System.Reactive.Linq;
    using System.Windows;
    using Xceed.Wpf.Toolkit;

    /// <summary>
    /// Reactive extensions for <see cref="DateTimePicker"/>
    /// </summary>
    public static class DateTimePickerEx
    {
        /// <summary>
        /// Observes the <see cref="DateTimePicker.ValueChanged"/> event
        /// </summary>
        /// <param name="source">The <see cref="DateTimePicker"/></param>
        /// <returns>An <see cref="IObservable{T}"/></returns>
        public static IObservable<object> ObserveValueChanged(this DateTimePicker source)
        {
            // Each subscriber attaches its own handler, and disposing the subscription detaches
            // it, so the picker holds no handler once the subscription ends.
            return Observable.FromEventPattern<RoutedPropertyChangedEventHandler<object>, object>(
                    h => { source.ValueChanged += h; },
                    h => { source.ValueChanged -= h; })
                .Select(it => it.EventArgs);
        }
    }
}
