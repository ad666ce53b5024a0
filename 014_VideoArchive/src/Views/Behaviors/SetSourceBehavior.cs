/*
 * Assigns the bound ItemsSource collection to the attached ItemsControl after a short delay. The
 * base class gets ItemsSourceProperty, which ties reloads of the action to that property.
 */
using System;
using System.Collections;
using System.Reactive.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using Loggers;
using UtilsCommon;
using UtilsWpf;

namespace VideoArchive.Views.Behaviors
{
    internal class SetSourceBehavior : ReloadBehavior<ItemsControl>
    {
        public static readonly DependencyProperty ItemsSourceProperty = PropDpEx.Register<SetSourceBehavior>("ItemsSource");

        public ICollection ItemsSource
        {
            get { return (ICollection) GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }

        public SetSourceBehavior() : base(ItemsSourceProperty)
        {
        }

        /// <summary>
        /// Emits one tick after 100 ms and then applies the assignment on the synchronization
        /// context that was current when RunAction ran. Disposing the returned subscription before
        /// the tick cancels the pending assignment.
        /// </summary>
        protected override IDisposable RunAction()
        {
            return Observable.Interval(TimeSpan.FromMilliseconds(100))
                .Take(1)
                .ObserveOnSafe(SynchronizationContext.Current)
                .Subscribe(it => { AssociatedObject.ItemsSource = ItemsSource; },
                    e => e.Log());
        }
    }
}
