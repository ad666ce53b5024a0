/*
 * Serializable video state contracts, where VideoStates carries an array of state models and each
 * model holds a state value and a note. The subclasses add no members, so the runtime type itself
 * marks the kind of state. Three error kinds derive from NoSignalStateModel, so a type check for
 * no signal also matches them.
 */
using Player.Interfaces;
using System;
using System.Runtime.Serialization;

namespace Player.Contracts
{
    [Serializable]
    [DataContract]
    public class VideoStates
    {
        [DataMember]
        public VideoStateModel[] Models { get; set; }

        public VideoStates()
        {
        }

        public VideoStates(VideoStateModel[] models)
        {
            this.Models = models;
        }
    }

    /// <summary>
    /// Listing all six subclasses as known types lets the data contract serializer keep their
    /// runtime type inside the Models array.
    /// </summary>
    [Serializable]
    [DataContract]
    [KnownType(typeof(NormalStateModel))]
    [KnownType(typeof(NoSignalStateModel))]
    [KnownType(typeof(InternalErrorStateModel))]
    [KnownType(typeof(SetSourceErrorStateModel))]
    [KnownType(typeof(UnauthorizedStateModel))]
    [KnownType(typeof(SwitchOffStateModel))]
    public class VideoStateModel
    {
        [DataMember]
        public EVideoState State { get; set; }
        [DataMember]
        public string Note { get; set; }
    }

    [Serializable]
    public class NormalStateModel : VideoStateModel
    {
    }

    [Serializable]
    public class NoSignalStateModel : VideoStateModel
    {}

    [Serializable]
    public class InternalErrorStateModel : NoSignalStateModel
    {}

    [Serializable]
    public class SetSourceErrorStateModel : NoSignalStateModel
    {}

    [Serializable]
    public class UnauthorizedStateModel : NoSignalStateModel
    {}

    [Serializable]
    public class SwitchOffStateModel : VideoStateModel
    {}
}
