/*
 * Reports channels that duplicate each other. FillObservable looks up each channel Guid in the
 * engine and combines their name streams. It then emits a resource key followed by the names
 * joined one per line.
 */
using System;
using System.Linq;
using System.Reactive.Linq;

using Ixnotro.Common.Types;
using Ixnotro.Core.Configs;

using UtilsCommon;
using UtilsDisposables;

using static Loggers.LoggerEx;

namespace Ixnotro.Core.Interfaces
{
    public class DuplicateNotificationModel : NotificationModel
    {
        private readonly Guid[] _channels;

        public DuplicateNotificationModel(Id<NotificationModel> id, Guid[] channels, string title) : base(id, title)
        {
            _channels = channels;
        }

        public override void FillObservable(ILorvetiaEngine engine)
        {
            base.FillObservable(engine);
            // CombineLatest waits until every name stream has produced a value. A null channel
            // array falls through to the empty observable.
            Data = _channels?.Select(i => engine.GetVideoChannel(new Id<ICoreChannelConfigModel>(i.ToString()))?.ObserveName, e => e.Log())
                        .CombineLatest()
                        .Select(it => new[] { "NotifyDuplicateChannels", " ", string.Join(Environment.NewLine, it) })
                   ?? Observable.Empty<string[]>();
        }
    }
}
