/*
 * Starts a new notification panel presenter on each call, handing it the engine, the permission
 * stream given at construction and the notification service. Every result it emits is mapped to
 * SkipReturn, so this panel never asks the host for any further action.
 */
using System;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using Ixnotro.Common.Ui.Interfaces;
using Ixnotro.Core.Interfaces;
using Ixnotro.Core.Interfaces.Permissions;
using DravoDor.Results;
using NotificationService.Contract;
using UtilsCommon;
using UtilsDisposables;
using PanelNotify;

namespace DravoDor.Windows.Presenters
{
    class NotifyObserver
    {
        private readonly ILorvetiaEngine _engine;
        IScheduler ctx;
        readonly IObservable<LocationPermissionFlags[]> _obsPermissions;


        public NotifyObserver(ILorvetiaEngine engine, IObservable<LocationPermissionFlags[]> obsPermissions, IScheduler ctx)
        {
            this.ctx = ctx;
            _engine = engine;
            _obsPermissions = obsPermissions;
        }

        public IObservable<PanelsResult.Result> Start(IContentPresenter presenter, INotificationService notifyServ)
        {
            // A new presenter is created per Start call, so repeated calls produce independent
            // presenters.
            var panel = new PanelNotifyPresenter(_engine);

            return panel
                .Start(presenter, _obsPermissions, notifyServ)
                .Select(it => it.Match(_ => PanelsResult.Result.SkipReturn()))
            ;
        }
    }
}
