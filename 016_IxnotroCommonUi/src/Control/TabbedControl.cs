/*
 * Holds a collection of HeaderedContentControl tabs and the currently active tab as dependency
 * properties for a template to display. AddTab and RemoveTab change the assigned collection in
 * place, so UiControlsTabs must be set before tabs are added.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using Loggers;
using UtilsWpf;

namespace Ixnotro.Common.Ui.Control
{
    public class TabbedControl : System.Windows.Controls.Control
    {
        public static readonly DependencyProperty UiControlsTabsProperty =
            PropDpEx.Register<ObservableCollection<HeaderedContentControl>, TabbedControl>(nameof(UiControlsTabs));

        public ObservableCollection<HeaderedContentControl> UiControlsTabs
        {
            get => (ObservableCollection<HeaderedContentControl>)GetValue(UiControlsTabsProperty);
            set => SetValue(UiControlsTabsProperty, value);
        }

        public static readonly DependencyProperty ActiveDocumentProperty =
            PropDpEx.Register<HeaderedContentControl, TabbedControl>(nameof(ActiveDocument));

        public HeaderedContentControl ActiveDocument
        {
            get => (HeaderedContentControl)GetValue(ActiveDocumentProperty);
            set => SetValue(ActiveDocumentProperty, value);
        }

        public void AddTab(HeaderedContentControl tab)
        {
            // If UiControlsTabs is null or the add throws, the exception is logged and swallowed,
            // so the caller gets no sign that the tab was not added.
            try
            {
                UiControlsTabs.Add(tab);
            }
            catch (Exception e)
            {
                LoggerEx.Log(e);
            }
        }

        public void RemoveTab(HeaderedContentControl tab)
        {
            // A null collection is skipped silently; removing a tab that is absent changes
            // nothing, and ActiveDocument is left as it was even when it is the tab removed.
            UiControlsTabs?.Remove(tab);
        }
    }
}
