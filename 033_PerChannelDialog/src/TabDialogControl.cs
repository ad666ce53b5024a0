/*
 * A WPF control that exposes its tabs as an observable collection and the selected tab as a
 * dependency property. Tabs are added and removed through two methods, and a failed add is logged
 * rather than thrown.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;

using Loggers;
using UtilsWpf;

namespace PerChannelDialog
{
    public class TabDialogControl : Control
    {

        public static readonly DependencyProperty UiControlsTabsProperty = PropDpEx.Register(nameof(UiControlsTabs));
        public static readonly DependencyProperty ActiveDocumentProperty = PropDpEx.Register(nameof(ActiveDocument));
        public ObservableCollection<HeaderedContentControl> UiControlsTabs
        {
            get { return (ObservableCollection<HeaderedContentControl>)GetValue(UiControlsTabsProperty); }
            set { SetValue(UiControlsTabsProperty, value); }
        }

        public HeaderedContentControl ActiveDocument
        {
            get { return (HeaderedContentControl)GetValue(ActiveDocumentProperty); }
            set { SetValue(ActiveDocumentProperty, value); }
        }

        public TabDialogControl()
        {
            // Each instance gets its own collection here, so tabs are never shared between
            // controls.
            this.UiControlsTabs = new ObservableCollection<HeaderedContentControl>();
        }

        public void AddTab(HeaderedContentControl tab)
        {
            try
            {
                UiControlsTabs.Add(tab);
            }
            catch (Exception e)
            {
                // An exception while adding is only logged, so the caller gets no signal that the
                // tab is missing.
                LoggerEx.Log(e);
            }
        }

        public void RemoveTab(HeaderedContentControl tab)
        {
            // The null-conditional tolerates the collection having been set to null through the
            // dependency property.
            UiControlsTabs?.Remove(tab);
        }
    }
}
