/*
 * Builds and runs the notification panel. It creates the control and its view model, makes the
 * view model the control's data context and hands the control to the supplied content presenter.
 * It then starts the view model with the notification service, the permission stream and the
 * engine. Each view model result is matched into a presenter result: the done case becomes
 * ReturnWithDone, and the other case becomes SkipReturn.
 */
using Ixnotro.Core.Interfaces;
using Ixnotro.Core.Interfaces.Permissions;
using NotificationService.Contract;
using PanelNotify.Results;
using PanelNotify.ViewModels;
using PanelNotify.Views;
using System;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using System.Windows;
using Result = PanelNotify.Results.PanelNotifyPresenter.Result;
using PanelNotifyViewModel = PanelNotify.ViewModels.PanelNotifyViewModel;

namespace PanelNotify
{
    public class PanelNotifyPresenter
    {
        private readonly ILorvetiaEngine _engine;

        private void Match(Unit done)
        {
        }

        public PanelNotifyPresenter(ILorvetiaEngine engine)
        {
            _engine = engine;
        }

        public IObservable<Result> Start(Ixnotro.Common.Ui.Interfaces.IContentPresenter ipresenter, IObservable<LocationPermissionFlags[]> obsPermissions, INotificationService notifyServ)
        {
            PanelNotifyControl control = new PanelNotifyControl();
            PanelNotifyViewModel viewModel = new PanelNotifyViewModel();
            control.DataContext = viewModel;
            var uiActivator = new UIActivator(_engine);
            ipresenter.ShowView(control);
            // The second Match lambda ignores its model and always yields SkipReturn, so only the
            // done case can end the panel.
            var rv = viewModel.Start(notifyServ, obsPermissions, _engine).Select(i => i.Match(Result.ReturnWithDone, model => Result.SkipReturn()));
            
            return Result.Merge(rv);
        }
    }
}
