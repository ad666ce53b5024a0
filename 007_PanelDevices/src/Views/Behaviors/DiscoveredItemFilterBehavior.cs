/*
 * Shows or collapses one element for a single device model according to a search string. Each
 * FilterString change is split into tokens and matched against the named properties of
 * VideoDeviceModel; the subscription itself is what RunAction returns.
 */
using System;
using System.Collections;
using System.Linq;
using System.Reactive.Linq;
using System.Windows;
using Ixnotro.Common.Types;
using PanelDevices.ViewModels;
using UtilsDisposables;
using UtilsWpf;
using Loggers;

namespace PanelDevices.Views.Behaviors
{
    internal class DiscoveredItemFilterBehavior: ReloadBehavior<FrameworkElement>
    {
        public static readonly DependencyProperty FilterStringProperty = PropDpEx.Register<string, DiscoveredItemFilterBehavior>();
        public static readonly DependencyProperty PropertiesNamesProperty = PropDpEx.Register<ArrayList, DiscoveredItemFilterBehavior>();
        public static readonly DependencyProperty VideoDeviceModelProperty = PropDpEx.Register<IVideoDeviceModel, DiscoveredItemFilterBehavior>();

        public string FilterString
        {
            get => (string) GetValue(FilterStringProperty);
            set => SetValue(FilterStringProperty, value);
        }
        public ArrayList PropertiesNames
        {
            get => (ArrayList) GetValue(PropertiesNamesProperty);
            set => SetValue(PropertiesNamesProperty, value);
        }
        public IVideoDeviceModel VideoDeviceModel
        {
            get => (IVideoDeviceModel) GetValue(VideoDeviceModelProperty);
            set => SetValue(VideoDeviceModelProperty, value);
        }

        public DiscoveredItemFilterBehavior() : base(VideoDeviceModelProperty, PropertiesNamesProperty, VideoDeviceModelProperty)
        {
        }

        protected override IDisposable? RunAction()
        {
            // Tokens are the lowercased words with blanks and duplicates removed, as in the list
            // filter.
            return this.FromDependencyProperty<string>(FilterStringProperty)
                .Select(it => it.ToLower().Split(' ').Where(s => !string.IsNullOrWhiteSpace(s)).Distinct().ToArray())
                .Subscribe(it =>
                {
                    // No tokens, for example an all-space filter, always shows the element.
                    if (!it.Any())
                    {
                        AssociatedObject.Visibility = Visibility.Visible;
                        return;
                    }
                    // Unlike the list filter, every non-null property string must contain all
                    // tokens: with ["cam"] and properties "cam 1" and "lobby", "lobby" fails and
                    // the element collapses. If every property string is null, All over the empty
                    // array is true and it stays visible.
                    var visibility = SafeEx.Select(PropertiesNames.OfType<string>(),
                                             p => VideoDeviceModel.GetPropertyString(p)?.ToLower(), e => LoggerEx.Log(e)).Where(i => i != null).ToArray()
                                         .All(prop => it.All(prop.Contains)) ? Visibility.Visible : Visibility.Collapsed;
                    AssociatedObject.Visibility = visibility;
                });
        }
    }
}
