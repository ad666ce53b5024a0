/*
 * Builds an error notification for one channel with two commands: one that opens that channel's
 * recording settings and one link built from the base URI, channel id and user id. The message
 * text starts empty and is replaced when FillObservable runs. That method looks up the channel in
 * the engine and emits resource keys around the channel's name each time the name is observed.
 */
using System.Reactive.Linq;

using Ixnotro.Common.Types;
using Ixnotro.Core.Configs;

using UtilsCommon;
using UtilsDisposables;

using static Loggers.LoggerEx;

namespace Ixnotro.Core.Interfaces
{
    public enum ChannelSettingsTypes
    {
        RECORDING,
        STORAGE
    }

    public class ChannelRecordingNotificationModel : NotificationModel
    {
        private readonly string _chanId;
        private readonly string _userId;

        public ChannelRecordingNotificationModel(Id<NotificationModel> id, string baseUri, string chanId, string userId, ChannelSettingsTypes settingsType)
            : base(id, "Error")
        {
            _chanId = chanId;
            _userId = userId;
            // The link has the form baseUri?ch=chanId_userId; for example, base "u", channel "c1"
            // and user "u1" give "u?ch=c1_u1".
            Commands = new[]
            {
                new CommandModel { cType = CommandType.CHANNEL_SETTINGS, InternalType = 0, Command = chanId, ResKey = "ChangeRecordingsSettings" },
                new CommandModel { cType = CommandType.LINK, Command = $"{baseUri}?ch={chanId}_{_userId}", ResKey="ActivateChannel"}
            };
            // Consumers see no message text until FillObservable replaces this.
            Data = Observable.Empty<string[]>();
        }

        public override void FillObservable(ILorvetiaEngine engine)
        {
            base.FillObservable(engine);
            var id = Id<ICoreChannelConfigModel>.NewId(_chanId);
            Data = engine
                .GetVideoChannel(id)
                .ObserveName
                .Select(name => new[] { "ChangeRecordingsInfo1", name, "ChangeRecordingsInfo2" }, e => e.Log());
        }
    }
}
