/*
 * Groups, sorts and text-filters the items an ItemsControl shows. RunAction takes the default
 * collection view of ItemsSource, groups and sorts it by CameraType, gives it to the control, and
 * then replaces the view's filter each time FilterString changes. Its subscriptions are held in
 * the returned CompositeTrack.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Linq;
using System.Reactive.Linq;
using System.Windows;
using System.Windows.Data;
using PanelDevices.ViewModels;
using UtilsDisposables;
using UtilsWpf;
using Loggers;

namespace PanelDevices.Views.Behaviors
{
    internal class DevicesListFilterBehavior: ReloadBehavior<System.Windows.Controls.ItemsControl>
    {
        public static readonly DependencyProperty ItemsSourceProperty = PropDpEx.Register<IEnumerable, DevicesListFilterBehavior>();
        public static readonly DependencyProperty FilterStringProperty = PropDpEx.Register<string, DevicesListFilterBehavior>();
        public static readonly DependencyProperty PropertiesNamesProperty = PropDpEx.Register<ArrayList, DevicesListFilterBehavior>();

        public ArrayList PropertiesNames
        {
            get => (ArrayList) GetValue(PropertiesNamesProperty);
            set => SetValue(PropertiesNamesProperty, value);
        }

        public string FilterString
        {
            get => (string) GetValue(FilterStringProperty);
            set => SetValue(FilterStringProperty, value);
        }
        public ICollection ItemsSource
        {
            get => (ICollection) GetValue(ItemsSourceProperty);
            set => SetValue(ItemsSourceProperty, value);
        }

        public DevicesListFilterBehavior(): base()
        {
        }

        protected override IDisposable? RunAction()
        {
            var disposables = new CompositeTrack();
            
            // The cast requires the default view to be a ListCollectionView, which WPF creates for
            // IList sources.
            var view = (ListCollectionView)CollectionViewSource.GetDefaultView(ItemsSource);
            var groupDescription = new PropertyGroupDescription("CameraType");
            view.GroupDescriptions.Add(groupDescription);
            view.SortDescriptions.Add(new SortDescription("CameraType", ListSortDirection.Ascending));

            
            AssociatedObject.ItemsSource = view;
            // Marking bring-into-view requests handled keeps the enclosing ScrollViewer from
            // scrolling to a child that requests it.
            SafeEx.Subscribe(AssociatedObject.ObserveRequestBringIntoView(),
                it => { it.Handled = true; },
                e => Logger.Log(e), 
                disposables);
            
            // The filter text is lowercased, split on spaces, with blanks and duplicates dropped,
            // so "Cam  cam 12" becomes ["cam","12"].
            SafeEx.Subscribe(this.FromDependencyProperty<string>(FilterStringProperty)
                    .Select(it => it.ToLower().Split(' ').Where(s => !string.IsNullOrWhiteSpace(s)).Distinct().ToArray()),
                it =>
                {
                    // An item passes when any named property's lowercased string contains every
                    // token; with no tokens All is true, so any item with at least one non-null
                    // property string passes.
                    view.Filter = o => SafeEx.Select(PropertiesNames.OfType<string>(), p => ((VideoDeviceViewModel)o).GetPropertyString(p)?.ToLower(), e => LoggerEx.Log(e)).Where(i => i != null).Any(prop => it.All(prop.Contains));
                    view.Refresh();
                },
                e => LoggerEx.Log(e), 
                disposables);
            return disposables;
        }
    }
}
