/*
 * WPF behavior that exposes the chart's series legend collection and its granularity as dependency
 * properties. When run, it listens for changes to the SeriesMappings collection and emits one tick
 * up front. It returns a handle that ends that subscription.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Windows;
using Ixnotro.Communication.Common.Types;
using Ixnotro.Storage.Ui.Statistics.ViewModels.ChartViewModels;
using Loggers;
using UtilsCommon;
using UtilsDisposables;
using UtilsWpf;

namespace Ixnotro.Storage.Ui.Statistics.Views.Behaviors;

internal class ChartBehavior : ReloadBehavior<FrameworkElement>
{
    /// <summary>
    /// Registered through PropDpEx under the property's own name, so the CLR wrappers below read
    /// and write it.
    /// </summary>
    public static readonly DependencyProperty SeriesMappingsProperty =
        PropDpEx.Register(nameof(SeriesMappings));
    
    public static readonly DependencyProperty? GranularityProperty =
        PropDpEx.Register(nameof(Granularity));

    public ObservableCollection<ChartItemLegendViewModel> SeriesMappings
    {
        get =>
            (ObservableCollection<ChartItemLegendViewModel>)
                GetValue(SeriesMappingsProperty);
        set
            => SetValue(SeriesMappingsProperty, value);
    }

    public GranularityTypesModel Granularity
    {
        get
            => (GranularityTypesModel)GetValue(GranularityProperty);
        set
            => SetValue(GranularityProperty, value);
    }

    protected override IDisposable RunAction()
    {
        var series = new List<ChartItemLegendViewModel>();
        
        // StartWith emits one tick at subscription, before any collection change, and every later
        // change is reduced to Unit.
        var sourceChanged = SeriesMappings
            .ObserveCollectionChanged()
            .Select(_ => Unit.Default)
            .StartWith(Unit.Default)
            .Subscribe(_ =>
            {
                
            },
            e => e.Log());
        
        // Errors thrown while disposing the subscription are logged, not rethrown.
        return Disposable.Create(() =>
            sourceChanged.Dispose(e => LoggerEx.Log(e)));
    }
}
