/*
 * Code-behind for the chart view. It holds a granularity property whose changes go to
 * SetGranularity, and a WorkingVisibility flag that is Visible by default. It also has a busy
 * guard for applying filters and a helper that picks a random predefined brush.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;
using Ixnotro.Communication.Common.Types;
using Ixnotro.Storage.Ui.Statistics.ViewModels;
using UtilsWpf;

namespace Ixnotro.Storage.Ui.Statistics.Views.Controls;

/// <summary>
/// Interaction logic for ChartView.xaml
/// </summary>
public partial class ChartView : UserControl
{
    private const int MAX_CHART_SERIES = 10;

    /// <summary>
    /// Registered with SetGranularity as the delegate PropDpEx receives for this ChartView and its
    /// GranularityTypesModel value.
    /// </summary>
    public static readonly DependencyProperty GranularityProperty =
        PropDpEx.Register<ChartView, GranularityTypesModel>(nameof(Granularity),
            o => o.SetGranularity);

    /// <summary>
    /// Visible by default until code sets it otherwise.
    /// </summary>
    public static readonly DependencyProperty WorkingVisibilityProperty =
        DependencyProperty.Register(nameof(WorkingVisibility), 
            typeof(
                Visibility),
            typeof(
                ChartView),
            new PropertyMetadata(Visibility.Visible));
    
    /// <summary>
    /// True while ApplyFilter runs; a second call made at that time returns at once.
    /// </summary>
    private bool _applyBusy;

    public GranularityTypesModel Granularity
    {
        get { return (GranularityTypesModel)GetValue(GranularityProperty); }
        set { SetValue(GranularityProperty, value); }
    }

    public Visibility WorkingVisibility
    {
        get { return (Visibility)GetValue(WorkingVisibilityProperty); }
        set { SetValue(WorkingVisibilityProperty, value); }
    }

    public ChartView()
    {
        InitializeComponent();
    }

    /// <summary>
    /// Starts from the current culture's short time pattern. Hour keeps that pattern, Day and Month
    /// switch to the month-day pattern, Week keeps the starting value, and any other value returns
    /// at once.
    /// </summary>
    public void SetGranularity(GranularityTypesModel model)
    {
        var shortTime = CultureInfo.CurrentCulture.DateTimeFormat.ShortTimePattern;
        switch (model)
        {
            default:
                return;
            case GranularityTypesModel.Hour:
                shortTime =
                    CultureInfo.CurrentCulture.DateTimeFormat.ShortTimePattern;
                break;
            case GranularityTypesModel.Month:
            case GranularityTypesModel.Day:
                shortTime =
                    CultureInfo.CurrentCulture.DateTimeFormat.MonthDayPattern;
                break;
            case GranularityTypesModel.Week:
                break;
        }
    }
    
    private void ApplyFilter(DateTime from, DateTime to, string[] ruleGuids,
                            int[] eventIds, int origin)
    {
        if (_applyBusy)
        {
            return;
        }
        // WorkingVisibility and _applyBusy are set, then reset below in the reverse pairing.
        WorkingVisibility = Visibility.Visible;
        _applyBusy = true;

        WorkingVisibility = Visibility.Collapsed;
        _applyBusy = false;
    }

    private Brush PickBrush()
    {
        // Reads every public static property of Brushes, which are the predefined named brushes.
        var brushes =
            typeof(Brushes).GetProperties();
        var rnd = new Random();
        var randomBrushProperty = brushes[rnd.Next(brushes.Length)];
        // GetValue with null target and null index reads the static property, giving a shared
        // predefined brush.
        return (Brush)randomBrushProperty.GetValue(null, null);
    }
}
