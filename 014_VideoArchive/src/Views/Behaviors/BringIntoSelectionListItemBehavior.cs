/*
 * Keeps a ListView's selected item visible: every selection change scrolls that item into view,
 * and the subscription is returned for later disposal.
 */
using System;
using System.Windows.Controls;
using UtilsWpf;
using Loggers;
using UtilsDisposables;

namespace VideoArchive.Views.Behaviors
{
    class BringIntoSelectionListItemBehavior : ReloadBehavior<ListView>
    {
        protected override IDisposable RunAction()
        {
            return AssociatedObject.ObserveSelectionChanged()
                .Subscribe(i => AssociatedObject.ScrollIntoView(AssociatedObject.SelectedItem), e => e.Log());
        }
    }
}
