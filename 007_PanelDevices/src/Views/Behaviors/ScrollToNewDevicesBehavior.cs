/*
 * Subscribes to the collection-change notifications of ItemsSource while the behavior runs. Each
 * notification is received without changing the ScrollViewer; stream errors are logged, and the
 * subscription is held in the returned CompositeTrack.
 */
using System;
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Controls;
using UtilsDisposables;
using UtilsWpf;
using Loggers;

namespace PanelDevices.Views.Behaviors
{
    internal class ScrollToNewDevicesBehavior: ReloadBehavior<ScrollViewer>
    {
        public static readonly DependencyProperty ItemsSourceProperty = PropDpEx.Register<INotifyCollectionChanged, ScrollToNewDevicesBehavior>();
        
        public INotifyCollectionChanged ItemsSource
        {
            get => (INotifyCollectionChanged) GetValue(ItemsSourceProperty);
            set => SetValue(ItemsSourceProperty, value);
        }

        public ScrollToNewDevicesBehavior(): base()
        {
        }

        protected override IDisposable? RunAction()
        {
            var disposables = new CompositeTrack();
            SafeEx.Subscribe(ItemsSource.ObserveCollectionChanged(),
                _ => { return; },
                e => LoggerEx.Log(e), 
                disposables);
            return disposables;
        }
    }
}
