/*
 * Holds the unit-system choice shown by the global settings control. Start observes a config
 * stream on the caller's synchronization context, stores each config and copies its unit flag into
 * UseMetric. The two commands set that flag. GetResults builds a new config from the stored one
 * with the flag applied.
 */
using System;
using System.Reactive.Linq;
using System.Windows;
using System.Windows.Input;
using Ixnotro.Common.Types;
using UtilsDisposables;
using UtilsWpf;
using static UtilsWpf.PropDpEx;
using static Loggers.LoggerEx;

namespace Ixnotro.Core.Ui.Settings.ViewModels
{
    public class GlobalSettingsViewModel : DependencyObject
    {
        public static readonly DependencyProperty UseMetricProperty = PropDpEx.Register(nameof(UseMetric));

        public GlobalSettingsViewModel()
        {
            SelectKmHCommand = new SimpleCommand<object>(  _=> { UseMetric = true; });
            SelectMlHCommand = new SimpleCommand<object>(  _=> { UseMetric = false; });
        }

        public bool UseMetric
        {
            get => (bool) GetValue(UseMetricProperty);
            set => SetValue(UseMetricProperty, value);
        }

        public ICommand SelectKmHCommand { get; }
        public ICommand SelectMlHCommand { get; }

        private GlobalConfigIpc _conf;

        public GlobalConfigIpc GetResults()
        {
            // Until Start has delivered a config there is nothing to build from, so callers get
            // null.
            if (_conf == null)
                return null;

            return new GlobalConfigIpc(_conf)
            {
                UseMetricUnits = UseMetric
            };
        }

        private void Match(GlobalConfigIpc conf)
        {
            
        }

        internal IObservable<Results.GlobalSettingsViewModel.Result> Start(IObservable<GlobalConfigIpc> observable)
        {
            // SynchronizationContext.Current is captured when Start is called, and the dependency
            // property set below must run on the thread that created this object.
            var stateObs = observable.ObserveOn(System.Threading.SynchronizationContext.Current).Select(
                i =>
                {
                    _conf = i;

                    UseMetric = i.UseMetricUnits;

                    return Results.GlobalSettingsViewModel.Result.SkipReturn();
                }, e => e.Log());

            return Results.GlobalSettingsViewModel.Result.Merge(stateObs);
        }
    }
}
