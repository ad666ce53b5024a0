/*
 * Runs SelectItemCommand with the attached ListView's SelectedItem on every selection change, and
 * logs any error.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using UtilsDisposables;
using UtilsWpf;
using Loggers;

namespace Ixnotro.Common.Ui.Behaviors;

public class ItemSelectionBehavior : ReloadBehavior<ListView>{
    public static readonly DependencyProperty SelectItemCommandProperty
        = PropDpEx.Register<ICommand, ItemSelectionBehavior>("SelectItemCommand");

    public ItemSelectionBehavior() : base(SelectItemCommandProperty){}

    #region Overrided
    protected override IDisposable RunAction() {
        var disp = new CompositeTrack();
        // SelectedItem is read at event time, so clearing the selection sends null. A missing
        // command is skipped.
        AssociatedObject.ObserveSelectionChanged()
                        .Subscribe(it => { SelectItemCommand?.Execute(AssociatedObject.SelectedItem); },
                                     e => { LoggerEx.Log(e); },
                                     disp);
        // The subscription is tied to disp, and disposing this returned track ends it.
        return disp;
    }
    #endregion

    public ICommand SelectItemCommand {
        get => (ICommand)GetValue(SelectItemCommandProperty);
        set => SetValue(SelectItemCommandProperty, value);
    }
}
