/*
 * Notification item for a channel recording notice. It resolves the channel from the model's id
 * and exposes the channel's name as a live stream. It offers a command that asks that channel for
 * its recording settings. It also builds a link from a resource base URI plus the channel and user
 * ids. The permission flags decide whether the settings action is shown.
 */
using Ixnotro.Common.Models;
using Ixnotro.Common.Types;
using Ixnotro.Core.Interfaces;
using Ixnotro.Core.Interfaces.Permissions;
using Loggers;
using Microsoft.Expression.Interactivity.Core;
using NotificationService.Contract;
using System;
using System.Linq;
using System.Reactive.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using UtilsCommon;

namespace PanelNotify.ViewModels.Notifications
{
    public class ChannelRecordingNotifyViewModel : NotificationViewModel
    {
        public string ActivateUri { get; }
        public IObservable<string> ObserveChanelName { get; }
        public ICommand ChangeSettingsCommand { get; }

        public ChannelRecordingNotifyViewModel(ChannelRecordingNotifyModel model, ILorvetiaEngine engine, LocationPermissionFlags[] permissions)
            : base(model.Id)
        {
            {
                var chan = engine.GetVideoChannel(new Id<ICoreChannelConfigModel>(model.ChannelId));
                // When the channel is unknown, the constructor logs and returns early.
                // ObserveChanelName, ChangeSettingsCommand and ActivateUri then stay null, and
                // UpdatePermissions is never applied.
                if (chan == null)
                {
                    $"Channel {model.ChannelId} was not founded!!".Log();
                    return;
                }

                // Captures the constructing thread's context, so name changes reach bindings on
                // that thread when the item is built on the UI thread.
                ObserveChanelName = chan.ObserveName.ObserveOn(SynchronizationContext.Current);

                ChangeSettingsCommand = new ActionCommand(() => chan.RequestChannelSettings(0, SettingsType.Recording));
            }

            // A missing resource gives an empty base; for example, ChannelId 5 and UserId 7 then
            // give "?ch=5_7".
            var baseUri = Application.Current.TryFindResource("OpenLocationsBaseUri")?.ToString() ?? "";
            ActivateUri = $"{baseUri}?ch={model.ChannelId}_{model.UserId}";
            UpdatePermissions(permissions);
        }

        public override void UpdatePermissions(LocationPermissionFlags[] permissions)
        {
            base.UpdatePermissions(permissions);
            // The settings action is visible only while the ViewSettings flag is in the current
            // set.
            ShowChangeSettings = permissions.Contains(LocationPermissionFlags.ViewSettings);
        }

        /// <summary>
        /// Later models are ignored, so every value keeps what the constructor set.
        /// </summary>
        public override void Update(NotifyModel model)
        {
        }

        public new void Dispose()
        {
            base.Dispose();
        }
    }
}
