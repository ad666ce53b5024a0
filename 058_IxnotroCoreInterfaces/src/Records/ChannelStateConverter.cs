/*
 * Describes a channel's video state in two forms: a typed record keyed by channel id, and a flat
 * serializable form for crossing process boundaries. Convert extensions map between the two.
 * ChannelState compares only its State value, so two states with the same state but different
 * notes are equal, and its hash follows the same rule.
 */
using System;
using Ixnotro.Common.Records;
using Ixnotro.Common.Types;
using Player.Interfaces;
using UtilsCommon;


namespace Ixnotro.Core.Interfaces.Records
{
    /// <summary>
    /// Only forwards the typed channel id and the value to the base constructor.
    /// </summary>
    public class ChanIdValueRecord<T> : KeyRecord<ICoreChannelConfigModel, T>
    {
        public ChanIdValueRecord(Id<ICoreChannelConfigModel> id, T value) : base(id, value) { }
    }


    /// <summary>
    /// Flat form: the channel id as a plain string and the state in a nested object.
    /// </summary>
    [Serializable]
    public class ChannelStatesModel
    {
        public string Id { get; set; }
        public ChannelStateModel StateModel { get; set; }
    }

    [Serializable]
    public class ChannelStateModel
    {
        public EVideoState State { get; set; }
        public string Note { get; set; }

    }

    public static class ChannelStateEx
    {
        /// <summary>
        /// Wraps the string Id in a typed id; a null StateModel throws here.
        /// </summary>
        public static ChannelStates Convert(this ChannelStatesModel it)
        {
            var channelState = new ChannelState(it.StateModel.State, it.StateModel.Note);
            return new ChannelStates(new Id<ICoreChannelConfigModel>(it.Id), channelState);
        }

        public static ChannelStatesModel Convert(this ChannelStates it)
        {
            var state = new ChannelStateModel() {  Note = it.State.Note, State = it.State.State };
            // Unwraps the typed id to its string Value; a null State throws.
            return new ChannelStatesModel(){Id = it.Id.Value, StateModel = state};

        } 
    }

    [Serializable]
    public class ChannelStates
    {
        public Id<ICoreChannelConfigModel> Id { get; }
        public ChannelState State { get; }

        public ChannelStates(Id<ICoreChannelConfigModel> id, ChannelState state)
        {
            Id = id;
            State = state;
        }
    }

    public static class ChannelStateConverter
    {
        public static ChannelState GetState(ChannelStates states) => states.State;
    }

    [Serializable]
    public class ChannelState
    {
        public EVideoState State { get; }
        public string Note { get; }
        /// <summary>
        /// Every state other than Normal (playing) or Disabled (stopped) counts as an error.
        /// </summary>
        public bool Error => State != EVideoState.Normal && State != EVideoState.Disabled;

        public ChannelState(EVideoState state, string note = null)
        {
            State = state;
            Note = note;
        }

        /// <summary>
        /// Both operators go through the private static Equals, so a null on either side gives a
        /// result instead of a throw.
        /// </summary>
        public static bool operator ==(ChannelState m1, ChannelState m2) => Equals(m1, m2);

        public static bool operator !=(ChannelState m1, ChannelState m2) => !Equals(m1, m2);

        /// <summary>
        /// Only another ChannelState can be equal; any other object, or null, gives false.
        /// </summary>
        public override bool Equals(object obj) => obj is ChannelState state && Equals(this, state);

        /// <summary>
        /// Hashes State only, so equal states always hash alike even when their notes differ.
        /// </summary>
        public override int GetHashCode() => State.GetHashCode();

        private static bool Equals(ChannelState m1, ChannelState m2)
        {
            if (ReferenceEquals(m1, m2))
                return true;

            if (m1 is null)
                return false;

            if (m2 is null)
                return false;

            // Note is not compared: Normal with note "a" equals Normal with note "b".
            return m1.State == m2.State;
        }
    }
}
