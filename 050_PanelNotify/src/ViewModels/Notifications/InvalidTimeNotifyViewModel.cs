/*
 * Notification item for a clock mismatch. It stores the gap between the server time and the local
 * UTC time, computed once, and offers a command that opens the Windows date and time control
 * panel.
 */
using Ixnotro.Core.Interfaces;
using Ixnotro.Core.Interfaces.Permissions;
using NotificationService.Contract;
using System;
using System.Diagnostics;
using System.Windows.Input;
using UtilsWpf;

namespace PanelNotify.ViewModels.Notifications
{
    public class InvalidTimeNotifyViewModel : NotificationViewModel
    {
        public string NotifyType { get { return "ERROR"; } }

        public TimeSpan Diff { get; }
        public ICommand SetTimeCommand { get; }

        public InvalidTimeNotifyViewModel(InvalidTimeNotifyModel model, ILorvetiaEngine e, LocationPermissionFlags[] permissions)
            : base(model.Id)
        {
            // Positive when the server is ahead; for example, server 12:30 against local 12:00
            // gives +00:30. The value is never refreshed, because Update is empty.
            Diff = model.ServerTime - DateTime.UtcNow;
            SetTimeCommand = new SimpleCommand<object>(Execute);
            UpdatePermissions(permissions);
        }

        public override void UpdatePermissions(LocationPermissionFlags[] permissions)
        {
            base.UpdatePermissions(permissions);
        }

        public override void Update(NotifyModel model)
        {
        }

        public void Execute(object e)
        {
            // Started through the shell, so the control panel applet opens.
            Process.Start("timedate.cpl");
        }

        public new void Dispose()
        {
            base.Dispose();
        }
    }
}
