/*
 * Announces a new version. Its message is fixed at construction as resource keys around the
 * version string, and it does not override FillObservable.
 */
using System;
using System.Reactive.Linq;

using UtilsCommon;

namespace Ixnotro.Core.Interfaces
{
    public class NewVersionNotificationModel : NotificationModel
    {
        private readonly TimeSpan _diff;
        private readonly bool _greater;

        public NewVersionNotificationModel(Id<NotificationModel> id, string version, string title) : base(id, title)
        {
            Data = Observable.Return(new[] { "NotifyNewVer1", "Title", version, "NotifyNewVer1" });
        }
    }
}
