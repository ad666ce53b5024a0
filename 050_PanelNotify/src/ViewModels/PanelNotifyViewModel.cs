/*
 * Panel view model that keeps its Notifications collection in step with the notification service.
 * Each batch is joined by id against the current items: new ids get items from the factory with
 * the current permission flags, missing ids are removed and disposed, and matching ids receive the
 * new model. The permission stream stores the latest flags and pushes them to every item. Both
 * streams are merged into one result stream, and when that stream ends every item is disposed and
 * the collection is cleared.
 */
using Ixnotro.Core.Interfaces;
using Ixnotro.Core.Interfaces.Permissions;
using Loggers;
using NotificationService.Contract;
using PanelNotify.Results;
using PanelNotify.ViewModels.Notifications;
using System;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using System.Threading;
using System.Windows;
using UtilsCommon;
using UtilsDisposables;
using UtilsWpf;
using Result = PanelNotify.Results.PanelNotifyViewModel.Result;

namespace PanelNotify.ViewModels
{
    internal class PanelNotifyViewModel : DependencyObject
    {
        /// <summary>
        /// Dependency property so the view can bind to whether the panel holds any item.
        /// </summary>
        public static readonly DependencyProperty HasNotificationsProperty = PropDpEx.Register("HasNotifications");

        public bool HasNotifications
        {
            get => (bool)GetValue(HasNotificationsProperty);
            set => SetValue(HasNotificationsProperty, value);
        }

        public ObservableRangeCollection<Notifications.NotificationViewModel> Notifications { get; } = new ObservableRangeCollection<Notifications.NotificationViewModel>();
        public IObservableCommand<Action> ExecuteCommand { get; }

        public PanelNotifyViewModel()
        {
            ExecuteCommand = new SubjectCommand<Action>();
        }

        private void Match(Unit done, Unit execute)
        {
        }

        public IObservable<Result> Start(INotificationService notServ, IObservable<LocationPermissionFlags[]> obsPermissions, ILorvetiaEngine engine)
        {
            // Shared by the permission and notification lambdas; until the first permission set
            // arrives, new items are created with no flags.
            LocationPermissionFlags[] flags = Array.Empty<LocationPermissionFlags>();
            
            var obsPermit = obsPermissions
                .Select(p =>
                 {
                     // A copy is stored, so later changes to the emitted array do not reach the
                     // stored flags.
                     flags = p.ToArray();
                     Notifications.ForEach(i => i.UpdatePermissions(flags), e => e.Log());
                     return Result.SkipReturn();
                 }, e => e.Log());

            var model = notServ
                .ObserveNotifications
                .ObserveOnSafe(SynchronizationContext.Current)
                .DoSafe(it =>
                {
                    // Splits the batch by id into items to add, items to remove, and pairs of an
                    // existing item and its new model.
                    var by = Notifications.UpdateJoin(it, i => i.Id, i => i.Id);
                    Notifications.AddCollection(by.ToAdd.Select(i => ViewModels.Notifications.NotificationViewModel.Create(i, engine, flags), e => e.Log()).ToArray());
                    // Materialised before removal so the list does not depend on the collection it
                    // is removing from.
                    Notifications.NotificationViewModel[] toremove = by.ToRemove.ToArray();
                    Notifications.RemoveCollection(toremove);
                    // Items are disposed only after they leave the collection, so the view has
                    // stopped using them.
                    toremove.ForEach(i => i.Dispose(), e => e.Log());
                    by.Common.ForEach(i => i.Item1.Update(i.Item2), e => e.Log());
                    // Recomputed after each batch, so an empty batch clears every item and sets
                    // the flag to false.
                    HasNotifications = Notifications.Any();
                }, e => e.Log());

            return Result.Merge(
                        obsPermit,
                        model.Select(_=> Result.SkipReturn(), e=> e.Log())
                        )
                .FinallySafe(() =>
                {
                    // Runs on completion, error or unsubscription and releases every remaining
                    // item.
                    Notifications.ForEach(i => i.Dispose(), e => e.Log());
                    Notifications.Clear();
                }, e => e.Log());
        }
    }
}
