/*
 * Copies the behavior's Row and Column onto the Host element as the Grid.Row and Grid.Column
 * attached properties, so a bound position places the panel within the surrounding grid. Each
 * value is applied once when the behavior runs and again on every change, through two independent
 * subscriptions held in the returned track.
 */
using System;
using System.Reactive.Linq;
using System.Windows;
using System.Windows.Controls;
using UtilsDisposables;
using UtilsWpf;
using static Loggers.Logger;
using WinForms = System.Windows.Forms;
using Loggers;
using DravoDor.PanelVideoChannels.Views.Controls;

namespace DravoDor.PanelVideoChannels.Views.Behaviors;

internal class SetGridPositionBehavior : ReloadBehavior<VideoPanelControl>
{
    public static readonly DependencyProperty ColumnProperty = PropDpEx.Register(nameof(Column));
    public static readonly DependencyProperty RowProperty = PropDpEx.Register(nameof(Row));
    public static readonly DependencyProperty HostProperty = PropDpEx.Register(nameof(Host));
    public FrameworkElement? Host
    {
        get => (FrameworkElement?)GetValue(HostProperty);
        set => SetValue(HostProperty, value);
    }
    public int Column
    {
        get => (int)GetValue(ColumnProperty);
        set => SetValue(ColumnProperty, value);
    }
    public int Row
    {
        get => (int)GetValue(RowProperty);
        set => SetValue(RowProperty, value);
    }

    public SetGridPositionBehavior() : base(HostProperty) { }
    protected override IDisposable RunAction()
    {
        var ret = new CompositeTrack();

        // StartWith applies the current value before any change arrives; Host is dereferenced
        // unchecked, so it must be set before this runs.
        this.FromDependencyProperty<int>(RowProperty)
            .StartWith(Row)
            .Subscribe(r => 
            {
                Host!.SetValue(Grid.RowProperty, r);
            }, e => Log(e), ret);

        this.FromDependencyProperty<int>(ColumnProperty)
            .StartWith(Column)
            .Subscribe(c => 
            {
                
                Host!.SetValue(Grid.ColumnProperty, c);
            }, e => Log(e), ret);

        return ret;
    }
}
