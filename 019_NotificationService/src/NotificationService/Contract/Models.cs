/*
 * Defines the data-contract notification models: a base NotifyModel identified by a string, and
 * subclasses that add data for each kind. Each subclass takes its id either from one fixed string
 * shared by all its instances or from its type name joined to a channel id. Only members marked
 * DataMember are serialized. The KnownType lists let a serializer restore subclasses that are read
 * through the base type.
 */
using System;
using System.Runtime.Serialization;
using UtilsCommon;

namespace NotificationService.Contract
{
    [Serializable]
    [DataContract]
    [KnownType(typeof(MissingMediaPackNotifyModel))]
    [KnownType(typeof(RemoveDataNotifyModel))]
    [KnownType(typeof(ChannelRecordingNotifyModel))]
    [KnownType(typeof(InvalidTimeNotifyModel))]
    [KnownType(typeof(DuplicateNotifyModel))]
    [KnownType(typeof(WrongPresetAiModel))]
    [KnownType(typeof(WrongPresetAiOverheadModel))]
    [KnownType(typeof(WrongPresetFaceModel))]
    [KnownType(typeof(WrongPresetNotifyModel))]
    public class NotifyModel
    {
        /// <summary>
        /// Rebuilt from StrId on every read and not serialized itself, so StrId is the only
        /// identity that crosses serialization.
        /// </summary>
        public Id<NotifyModel> Id => Id<NotifyModel>.NewId(StrId);

        [DataMember]
        public string StrId { get; set; }

        /// <summary>
        /// Leaves StrId null until it is set or deserialized.
        /// </summary>
        public NotifyModel()
        {
        }

        public NotifyModel(Id<NotifyModel> id)
        {
            StrId = id.Value;
        }
    }

    [Serializable]
    [DataContract]
    public class MissingMediaPackNotifyModel : NotifyModel
    {
        /// <summary>
        /// Every instance of this kind gets the same fixed id, so they all share one identity.
        /// </summary>
        public static Id<NotifyModel> TypeId => Id<NotifyModel>.NewId("641A2E69-C200-4828-A74B-FE785784B6B0");

        public MissingMediaPackNotifyModel() : base(TypeId)
        {
        }
    }

    [Serializable]
    [DataContract]
    public class RemoveDataNotifyModel : NotifyModel
    {
        [DataMember]
        public int Progress { get; set; }

        [DataMember]
        public int Total { get; set; }

        /// <summary>
        /// StrId stays null here, unlike the other constructor, which takes an explicit id.
        /// </summary>
        public RemoveDataNotifyModel()
        {
        }

        /// <summary>
        /// The parameters come as total then progress, the reverse of the order of the assignments
        /// below.
        /// </summary>
        public RemoveDataNotifyModel(Id<NotifyModel> id, int total, int progress) : base(id)
        {
            Progress = progress;
            Total = total;
        }
    }

    [Serializable]
    [DataContract]
    public class ChannelRecordingNotifyModel : NotifyModel
    {
        /// <summary>
        /// Joins the type name and the channel id: chanId "7" gives "ChannelRecordingNotifyModel7",
        /// so each channel gets a distinct string and the same channel always gives the same one.
        /// </summary>
        public static Id<NotifyModel> GetId(string chanId)
        {
            return Id<NotifyModel>.NewId(typeof(ChannelRecordingNotifyModel).Name + chanId);
        }

        [DataMember]
        public string UserId { get; set; }

        [DataMember]
        public string ChannelId { get; set; }

        public ChannelRecordingNotifyModel()
        {
        }

        /// <summary>
        /// The id comes only from chanId and not from userId, so two users on one channel produce
        /// the same id.
        /// </summary>
        public ChannelRecordingNotifyModel(string chanId, string userId) : base(GetId(chanId))
        {
            ChannelId = chanId;
            UserId = userId;
        }
    }

    [Serializable]
    [DataContract]
    public class InvalidTimeNotifyModel : NotifyModel
    {
        public static Id<NotifyModel> TypeId => Id<NotifyModel>.NewId("E78BC8C0-6653-4781-9331-C0A258AAB696");

        [DataMember]
        public DateTime ServerTime { get; set; }

        /// <summary>
        /// Unlike most parameterless constructors here, this one still sets the fixed id.
        /// </summary>
        public InvalidTimeNotifyModel() : base(TypeId)
        {
        }

        public InvalidTimeNotifyModel(DateTime dateTime) : base(TypeId)
        {
            ServerTime = dateTime;
        }
    }

    /// <summary>
    /// Shared base for the preset notifications. Each subclass supplies its own id through its
    /// GetId, so one channel yields a different id for each subclass.
    /// </summary>
    [Serializable]
    [DataContract]
    [KnownType(typeof(WrongPresetAiModel))]
    [KnownType(typeof(WrongPresetFaceModel))]
    public abstract class WrongPresetNotifyModel : NotifyModel
    {
        [DataMember]
        public int[] Reports { get; set; }

        [DataMember]
        public string ChanId { get; set; }

        [DataMember]
        public bool SupportAi { get; set; }

        public WrongPresetNotifyModel()
        {
        }

        public WrongPresetNotifyModel(string chanId, bool supportAi, int[] reports, Id<NotifyModel> id) : base(id)
        {
            ChanId = chanId;
            SupportAi = supportAi;
            // The array is stored by reference, not copied, so later changes the caller makes to
            // it show here.
            Reports = reports;
        }
    }

    [Serializable]
    [DataContract]
    public class WrongPresetAiModel : WrongPresetNotifyModel
    {
        /// <summary>
        /// chanId "7" gives "WrongPresetAiModel7"; the type-name prefix keeps this id apart from
        /// the Face and AiOverhead ids for the same channel.
        /// </summary>
        public static Id<NotifyModel> GetId(string chanId)
        {
            return Id<NotifyModel>.NewId(typeof(WrongPresetAiModel).Name + chanId);
        }

        public WrongPresetAiModel()
        {
        }

        public WrongPresetAiModel(string chanId, bool supportAi, int[] reports) : base(chanId, supportAi, reports, GetId(chanId))
        {
        }
    }

    [Serializable]
    [DataContract]
    public class WrongPresetAiOverheadModel : WrongPresetNotifyModel
    {
        public static Id<NotifyModel> GetId(string chanId)
        {
            return Id<NotifyModel>.NewId(typeof(WrongPresetAiOverheadModel).Name + chanId);
        }

        public WrongPresetAiOverheadModel()
        {
        }

        public WrongPresetAiOverheadModel(string chanId, bool supportAi, int[] reports) : base(chanId, supportAi, reports, GetId(chanId))
        {
        }
    }

    [Serializable]
    [DataContract]
    public class WrongPresetFaceModel : WrongPresetNotifyModel
    {
        public static Id<NotifyModel> GetId(string chanId)
        {
            return Id<NotifyModel>.NewId(typeof(WrongPresetFaceModel).Name + chanId);
        }

        public WrongPresetFaceModel()
        {
        }

        public WrongPresetFaceModel(string chanId, bool supportAi, int[] reports) : base(chanId, supportAi, reports, GetId(chanId))
        {
        }
    }

    [Serializable]
    [DataContract]
    public class DuplicateNotifyModel : NotifyModel
    {
        public static Id<NotifyModel> TypeId => Id<NotifyModel>.NewId("D9B4A127-0D14-48A4-94B9-9292E90324CA");

        [DataMember]
        public Guid[] Channels { get; set; }

        /// <summary>
        /// StrId stays null here; only the Guid-array constructor sets the fixed id.
        /// </summary>
        public DuplicateNotifyModel()
        {
        }

        public DuplicateNotifyModel(Guid[] guids) : base(TypeId)
        {
            Channels = guids;
        }
    }
}
