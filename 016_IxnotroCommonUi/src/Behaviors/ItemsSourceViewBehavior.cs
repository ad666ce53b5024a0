/*
 * Shows Items in the attached ItemsControl through that collection's default CollectionView. It
 * also stops the control's RequestBringIntoView notifications from scrolling any enclosing
 * ScrollViewer.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using UtilsDisposables;
using UtilsWpf;
using Loggers;

namespace Ixnotro.Common.Ui.Behaviors;

public class ItemsSourceViewBehavior : ReloadBehavior<ItemsControl>{
    public static readonly DependencyProperty ItemsProperty
        = PropDpEx.Register<ICollection, ItemsSourceViewBehavior>("Items");

    public static readonly DependencyProperty SortByProperty
        = PropDpEx.Register<string, ItemsSourceViewBehavior>("SortBy");

    public static readonly DependencyProperty DirectionProperty
        = PropDpEx.Register<ListSortDirection, ItemsSourceViewBehavior>("Direction", ListSortDirection.Descending);

    #region Methods
    protected override IDisposable RunAction() {
        var disp 			= new CompositeTrack();
        // GetDefaultView returns the one view WPF keeps per source collection, so other controls
        // bound to the same Items share its sorting, filtering and current item. If Items is null,
        // the view is null and ItemsSource is cleared.
        var preview = (CollectionView)CollectionViewSource.GetDefaultView(Items);
        AssociatedObject.ItemsSource = preview;

        // Marking the event handled keeps selection or focus inside the control from scrolling
        // ancestors to bring the item into view.
        AssociatedObject.ObserveRequestBringIntoView()
                        .Subscribe(it => { it.Handled = true; },
                                   e => { Logger.Log(e); },
                                   disp);
        
        return disp;
    }
    #endregion

    public ListSortDirection Direction {
        get => (ListSortDirection)GetValue(DirectionProperty);
        set => SetValue(DirectionProperty, value);
    }

    public ICollection Items {
        get => (ICollection)GetValue(ItemsProperty);
        set => SetValue(ItemsProperty, value);
    }

    public string SortBy {
        get => (string)GetValue(SortByProperty);
        set => SetValue(SortByProperty, value);
    }
}
