/*
 * Warns that the local clock differs from the server's and offers a command that runs
 * timedate.cpl. The gap is fixed at construction as local UTC time minus server time, so it is
 * positive when the local clock is ahead. FillObservable flattens the gap into resource keys and
 * numbers, leaving out any part that is zero.
 */
using System;
using System.Linq;
using System.Reactive.Linq;

using UtilsCommon;

namespace Ixnotro.Core.Interfaces
{
    public class InvalidTimeNotificationModel : NotificationModel
    {
        private readonly TimeSpan _diff;
        private readonly bool _greater;

        public InvalidTimeNotificationModel(Id<NotificationModel> id, DateTime serverTime, string title) : base(id, title)
        {
            _diff = DateTime.UtcNow - serverTime;
            _greater = DateTime.UtcNow > serverTime;
            Commands = new[]
            {
                new CommandModel {cType = CommandType.CMD, Command = "timedate.cpl", ResKey = "SetTime"}
            };
        }

        public override void FillObservable(ILorvetiaEngine engine)
        {
            base.FillObservable(engine);
            // Whole days fold into hours. A gap of 1 day 2 h 5 min gives "26 ", Hours, " 5 ",
            // Minutes after the leading keys.
            var hours = _diff.Days * 24 + _diff.Hours;
            string[] hArr = hours == 0
                ? null
                : new[] { string.Format("{0} ", hours), "Hours" };
            // When hours are shown, the sign stays on them and the minutes are shown unsigned, so
            // -1 h -30 min shows as "-1 " Hours " 30 " Minutes.
            var minutesValue = hArr == null
                ? _diff.Minutes
                : Math.Abs(_diff.Minutes);
            string[] mArr = _diff.Minutes == 0
                ? null
                : new[] { string.Format(" {0} ", minutesValue), nameof(_diff.Minutes) };
            string[][] varr = { hArr, mArr };
            var dataArr = new[] { "NotifyInvalidTime", " ", "TimeDifference", " " }
                          .Concat(varr
                              .Where(i => i != null)
                              .SelectMany(i => i)).ToArray();
            Data = Observable.Return(dataArr);
        }
    }
}
