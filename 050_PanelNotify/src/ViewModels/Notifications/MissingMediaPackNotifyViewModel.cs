/*
 * Notification item for a missing media pack. Its command opens the Windows optional features
 * settings page, and it applies only the base permission handling.
 */
using Ixnotro.Core.Interfaces;
using Ixnotro.Core.Interfaces.Permissions;
using NotificationService.Contract;
using System.Diagnostics;
using System.Windows.Input;
using UtilsWpf;

namespace PanelNotify.ViewModels.Notifications
{
    public class MissingMediaPackNotifyViewModel : NotificationViewModel
    {
        public string HelpUri { get; }
        public ICommand ChangeSettingsCommand { get; }

        public MissingMediaPackNotifyViewModel(MissingMediaPackNotifyModel model, ILorvetiaEngine engine, LocationPermissionFlags[] permissions)
            : base(model.Id)
        {
            // Explorer passes the ms-settings URI to the Settings app, which opens that page.
            ChangeSettingsCommand = new SimpleCommand<object>(_=> Process.Start("explorer.exe", "ms-settings:optionalfeatures"));
            UpdatePermissions(permissions);
        }

        public override void UpdatePermissions(LocationPermissionFlags[] permissions)
        {
           base.UpdatePermissions(permissions);        
        }

        /// <summary>
        /// Later models are ignored; nothing here depends on model content.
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
