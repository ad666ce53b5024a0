/*
 * Lets an element accept dropped text and report which cell of an even grid of Rows by Columns it
 * landed in. On drag-enter, the move effect is shown only when string data is offered. A drop
 * turns the pointer position into cell indexes and passes them with the string to OnDropCommand.
 */
using UtilsWpf;
using static Loggers.Logger;
using System.Windows;
using System.Windows.Input;
using UtilsDisposables;
using Loggers;
using System;
using DravoDor.Utils;

namespace DravoDor.PanelVideoChannels.Views.Behaviors;

public class DragDropOnGrid : ReloadBehavior<FrameworkElement>
{
    public DragDropOnGrid() : base(OnDropCommandProperty, ColumnsProperty, RowsProperty)
    {
    }

    public static readonly DependencyProperty OnDropCommandProperty = PropDpEx.Register(nameof(OnDropCommand));
    public ICommand? OnDropCommand { get => (ICommand?)GetValue(OnDropCommandProperty); set => SetValue(OnDropCommandProperty, value); }

    public static readonly DependencyProperty ColumnsProperty = PropDpEx.Register(nameof(Columns));
    public int Columns { get => (int)GetValue(ColumnsProperty); set => SetValue(ColumnsProperty, value); }

    public static readonly DependencyProperty RowsProperty = PropDpEx.Register(nameof(Rows));
    public int Rows { get => (int)GetValue(RowsProperty); set => SetValue(RowsProperty, value); }

    protected override IDisposable RunAction()
    {
        var ret = new CompositeTrack();

        AssociatedObject.ObserveDragEnter(true)
            .Subscribe(it =>
            {
                // Data with no string form leaves the effect at None, so the drop is shown as
                // refused.
                var r = it.Data?.GetData(typeof(string));
                it.Effects = r != null ? DragDropEffects.Move : DragDropEffects.None;
            },
            e => Log(e), ret);

        AssociatedObject.ObserveDrop(true)
            .Subscribe(it =>
            {
                var r = it.Data?.GetData(typeof(string));

                if (r != null)
                    try
                    {
                        var p = it.GetPosition(AssociatedObject);
                        var ww = AssociatedObject.ActualWidth;
                        var hh = AssociatedObject.ActualHeight;
                        // Cell size is actual size divided by the count: with width 800 and
                        // Columns 4, each cell is 200 wide, so X 450 gives index 2.
                        var colDel = ww / Columns;
                        var rowDel = hh / Rows;

                        // Each index is clamped from 0 up to the count itself; the first comes
                        // from X and cell width, the second from Y and cell height.
                        var row = Math.Min(Columns, Math.Max(0, Math.DivRem((int)p.X, (int)colDel, out var _)));
                        var col = Math.Min(Rows, Math.Max(0, Math.DivRem((int)p.Y, (int)rowDel, out var _)));

                        var param = new DropOnGridData(r.ToString()!, row, col);
                        OnDropCommand?.Execute(param);
                    }
                    catch
                    {
                        // If any step throws, for example a cell size under one pixel truncating
                        // to zero in DivRem, the string is still passed on without a position.
                        var param = new DropOnGridData(r.ToString()!);
                        OnDropCommand?.Execute(param);
                    }
            },
            e => Log(e), ret);
        return ret;
    }
}
