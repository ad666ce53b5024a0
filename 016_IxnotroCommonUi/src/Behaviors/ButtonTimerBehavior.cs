/*
 * Shows a countdown on a button after each click: the caption comes from the NameResourceKey
 * resource, and a click disables the button. A one-second interval then runs for Timeout ticks and
 * is observed on the click's synchronization context, so every tick updates the button on the UI
 * thread. When the ticks finish, the original caption returns and the button is enabled again.
 */
using Loggers;
using System;
using System.Reactive.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using UtilsCommon;
using UtilsDisposables;

using UtilsWpf;

namespace Ixnotro.Common.Ui.Behaviors
{
    public class ButtonTimerBehavior : ReloadBehavior<Button>
    {
       public string NameResourceKey
        {
            get => (string)GetValue(NameResourceKeyProperty);
            set => SetValue(NameResourceKeyProperty, value);
        }
        /// <summary>
        /// Sets the countdown length in seconds, which is also the number of ticks taken; the
        /// registration passes 5.
        /// </summary>
        public int Timeout
        {
            get => (int)GetValue(TimeoutProperty);
            set => SetValue(TimeoutProperty, value);
        }
         public static readonly DependencyProperty NameResourceKeyProperty =
            PropDpEx.Register("NameResourceKey");
        public static readonly DependencyProperty TimeoutProperty =
           PropDpEx.Register("Timeout", 5);
        protected override IDisposable RunAction()
        {
           
			CompositeTrack disp = new CompositeTrack();
            AssociatedObject.Content = Application.Current.TryFindResource(NameResourceKey);
            SafeEx.Subscribe(AssociatedObject.ObserveClick(), _ =>
            {
                var content = Application.Current.TryFindResource("PleaseWait").ToString();
                AssociatedObject.IsEnabled = false;
                    // Worked example with Timeout 5: i runs 0 to 4, so the caption shows the
                    // PleaseWait text followed by 5, 4, 3, 2 and 1. The first number appears one
                    // second after the click.
                    SafeEx.Subscribe(Observable.Take(Observable.Interval(TimeSpan.FromSeconds(1)), Timeout).ObserveOnSafe(SynchronizationContext.Current).FinallySafe(() =>
                    {
                        // Runs once the Take sequence completes or is disposed, which restores the
                        // button.
                        AssociatedObject.IsEnabled = true;
                        AssociatedObject.Content = Application.Current.TryFindResource(NameResourceKey);
                    }, e => LoggerEx.Log(e)), i =>
                    {
                        AssociatedObject.Content = string.Format("{0} {1}", content, Timeout - i);
                        // Disables the button again on every tick, in case anything re-enabled it
                        // during the countdown.
                        AssociatedObject.IsEnabled = false;
                        Loggers.LoggerEx.Log(this, $"tick {i}");
                    }, e => LoggerEx.Log(e), disp);
            }, e => LoggerEx.Log(e), disp);
            return disp;
        }
    }
}
