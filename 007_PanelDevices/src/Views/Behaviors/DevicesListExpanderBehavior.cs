/*
 * Drives an Expander's open state for one camera type from the shared UI config and a search
 * filter, and writes the user's toggles back into that config. RunAction acquires both config
 * managers into the CompositeTrack along with every subscription, so disposing the result releases
 * them together. Config updates are moved onto the current synchronization context before they
 * touch the Expander.
 */
using System;
using System.Linq;
using System.Reactive.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using Ixnotro.Common.Ui.Configs;
using Ixnotro.Common.Types;
using PanelDevices.Config;
using UtilsCommon;
using UtilsDisposables;
using UtilsWpf;
using Loggers;

namespace PanelDevices.Views.Behaviors
{
    internal class DevicesListExpanderBehavior: ReloadBehavior<Expander>
    {
        public static readonly DependencyProperty CameraTypeProperty = PropDpEx.Register<CameraTypes, DevicesListExpanderBehavior>();
        public CameraTypes CameraType
        {
            get => (CameraTypes) GetValue(CameraTypeProperty);
            set => SetValue(CameraTypeProperty, value);
        }
        
        public static readonly DependencyProperty FilterProperty = PropDpEx.Register<string, DevicesListExpanderBehavior>();
        public string Filter
        {
            get => (string) GetValue(FilterProperty);
            set => SetValue(FilterProperty, value);
        }

        protected override IDisposable? RunAction()
        {
            var disposables = new CompositeTrack();
            var confMngr = disposables.AddNew(DevicePanelUiConfigManager.Get());
            var g = disposables.AddNew(DevicePanelConfigManager.Get());
            var fltr = this.FromDependencyProperty<string>(FilterProperty).StartWith(string.Empty);
            // A UI config emission passes only when Current is a different instance from Previous;
            // combined with the latest filter, a change in either re-evaluates the open state.
            SafeEx.Subscribe(
                confMngr.ObserveConfig.Where(i => ! ReferenceEquals(i.Current, i.Previous)).ObserveOnSafe(SynchronizationContext.Current)
                    .CombineLatest(fltr, (c, f) => new { conf = c.Current, filter = f }),
                it =>
                {
                    // A non-blank filter forces the header open so matches stay visible; otherwise
                    // it is open unless CameraType appears in CollapsedHeaders.
                    if (!string.IsNullOrWhiteSpace(it.filter))
                        AssociatedObject.IsExpanded = true;
                    else
                        AssociatedObject.IsExpanded = it.conf.CollapsedHeaders.All(i => i != CameraType);
                },
                e => LoggerEx.Log(e),
                disposables);
            // For manual types, a change in the number of manual devices (null counts as zero,
            // e.g. 2 to 3) clears the collapsed flag, which then reopens the header through the
            // first subscription; the Previous != null check skips the first emission.
            if (CameraType == CameraTypes.Manual ||  CameraType == CameraTypes.ManualPattern || CameraType == CameraTypes.ManualOnvif)
                SafeEx.Subscribe(
                    g.ObserveConfig.Where(i => i.Previous != null).ObserveOnSafe(SynchronizationContext.Current)
                        .Where(it => (it.Current.ManualDevices?.Length??0) != (it.Previous.ManualDevices?.Length??0)),
                    it =>
                    {
                        confMngr.SetCollapsedHeader(CameraType, false);
                    },
                    e => LoggerEx.Log(e),
                    disposables);
            SafeEx.Subscribe(AssociatedObject.ObserveExpanded(false).Merge(AssociatedObject.ObserveCollapsed(false)),
                _ =>
                {
                    // Toggles are saved only while the filter is blank, so the filter-forced
                    // expansion is never stored as the user's choice.
                    if(string.IsNullOrWhiteSpace(Filter))
                        confMngr.SetCollapsedHeader(CameraType, !AssociatedObject.IsExpanded);
                },
                e => LoggerEx.Log(e),
                disposables);

            return disposables;
        }
    }
}
