using Ixnotro.Common.Ui;
using Ixnotro.Common.Ui.Interfaces;
using DravoDor.Windows;

namespace DravoDor
{
    /// <summary>
    /// Hands out the presenters for the regions of the main window: each panel presenter shows its
    /// view in the window's host for that panel, and dialogs are owned by the window.
    /// </summary>
    public class ContentPresenterFactory
    {
        public IContentPresenter GetModalDialogPresenter(MainWindow view) => new CPresenter(view.DialogHost, view, view.Fog);

        /// <summary>
        /// Dialogs shown before any main window exists (the migration window): no owner window.
        /// </summary>
        public IContentPresenter GetMainDialogPresenter() => new MPresenter(0);

        public IContentPresenter GetVideoChannelsPanelPresenter(MainWindow view) => new CPresenter(view.VideoChannelsHost, view, view.Fog);

        public IContentPresenter GetDiscoveredPanelPresenter(MainWindow view) => new CPresenter(view.DiscoveredHost, view, view.Fog);

        public IWindowContentPresenter GetServiceChannelsPanelPresenter(MainWindow view) => new CPresenter(view.ServiceChannelsHost, view, view.Fog);

        public IContentPresenter GetRecentEventsPanelPresenter(MainWindow view) => new CPresenter(view.RecentEventsHost, view, view.Fog);

        public IContentPresenter GetNotifyPanelPresenter(MainWindow view) => new CPresenter(view.NotifyHost, view, view.Fog);
    }
}
