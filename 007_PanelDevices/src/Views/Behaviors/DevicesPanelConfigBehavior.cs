/*
 * Shows or hides a Control from the Collapsed flag of the shared UI config, and sets that flag
 * when the associated element gets a left mouse press. The config manager and both subscriptions
 * are held in the returned CompositeTrack.
 */
using System;
using System.Reactive.Linq;
using System.Threading;
using System.Windows;
using Ixnotro.Common.Ui.Configs;
using PanelDevices.Config;
using UtilsCommon;
using UtilsDisposables;
using UtilsWpf;
using Loggers;

namespace PanelDevices.Views.Behaviors
{
    internal class DevicesPanelConfigBehavior: ReloadBehavior<FrameworkElement>
    {
        public static readonly DependencyProperty ControlProperty = PropDpEx.Register<FrameworkElement, DevicesPanelConfigBehavior>();
        public FrameworkElement Control
        {
            get => (FrameworkElement) GetValue(ControlProperty);
            set => SetValue(ControlProperty, value);
        }

        public DevicesPanelConfigBehavior() : base(ControlProperty)
        {    
        }

        protected override IDisposable? RunAction()
        {
            var disposables = new CompositeTrack();
            var conf = disposables.AddNew(DevicePanelUiConfigManager.Get());
            // Control starts hidden and stays so until the config stream emits a value whose
            // Collapsed is false.
            Control.Visibility = Visibility.Collapsed;
            SafeEx.Subscribe(
                AssociatedObject.ObserveMouseLeftButtonDown(true), 
                _ => { conf.SetCollapsed(true); }, 
                e => LoggerEx.Log(e), 
                disposables);
            // Updates are moved onto the current synchronization context before Visibility is set.
            SafeEx.Subscribe(
                conf.ObserveConfig.Select(it => it.Current).ObserveOnSafe(SynchronizationContext.Current),
                it => { Control.Visibility = it.Collapsed? Visibility.Collapsed: Visibility.Visible; }, 
                e => LoggerEx.Log(e), 
                disposables);
            return disposables;
        }
    }
}
