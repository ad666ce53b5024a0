/*
 * An informational notification about media removal; Step pushes progress into it, and each push
 * replaces the last.
 */
using System;
using System.Reactive.Linq;
using System.Reactive.Subjects;

using Ixnotro.Common.Types;

using UtilsCommon;

namespace Ixnotro.Core.Interfaces
{
    public class RemovingMediaNotificationModel : NotificationModel
    {
        /// <summary>
        /// A replay buffer of one lets a subscriber that attaches after a Step still receive the
        /// latest progress.
        /// </summary>
        private ISubject<ProgressModel> _subjProgress = new ReplaySubject<ProgressModel>(1);

        public RemovingMediaNotificationModel(Id<NotificationModel> id) : base(id, "Info")
        {
            Progress = _subjProgress;
        }

        public override void FillObservable(ILorvetiaEngine service)
        {
            base.FillObservable(service);
            Data = Observable.Return(new[] { "NotifyMediaRemovingInfo" });
        }

        public void Step(int done, int from)
        {
            // With from at zero, this default is sent instead of dividing by zero. Step(3, 4)
            // passes 75, 4, 3.
            var progress = new ProgressModel(100, 1, 1);
            if (from != 0)
                progress = new ProgressModel(done * 100.0 / from, from, done);
            _subjProgress.OnNext(progress);
        }
    }
}
