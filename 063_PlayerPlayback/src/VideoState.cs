/*
 * Defines the player's video states as small objects, each with a fixed enum state, an error flag
 * and a note, and maps them to contract models through a lookup table. The error variants derive
 * from NoSignalState and pass their own enum value to its constructor. VideoStateManager takes a
 * new state and, on the given scheduler, records it, sends the converted model to the channel host
 * and then publishes it. Observers of ObserveState start from a normal-frames state, because the
 * subject is seeded with one.
 */
using Loggers;
using Player.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Reactive.Concurrency;

using UtilsCommon;

using UtilsDisposables;

using EState = Player.Interfaces.EVideoState;

using VideoState = Player.Playback.VideoState;

using CModel = Player.Contracts.VideoStateModel;
using CNoSignalState = Player.Contracts.NoSignalStateModel;
using CNormalState = Player.Contracts.NormalStateModel;
using CErrorState = Player.Contracts.InternalErrorStateModel;
using CSetSourceErrorState = Player.Contracts.SetSourceErrorStateModel;
using CSwitchOffState = Player.Contracts.SwitchOffStateModel;
using CUnauthorizedState = Player.Contracts.UnauthorizedStateModel;
using Player.Contracts;

namespace Player.Playback
{
    public static class VideoStateEx
    {
        /// <summary>
        /// Maps each state enum to a factory for its contract model, copying State and Note. A
        /// state with no entry here makes the dictionary indexer throw KeyNotFoundException in
        /// either Convert.
        /// </summary>
        private static IDictionary<EState, Func<VideoState, CModel>> _mapModel = new Dictionary<EState, Func<VideoState, CModel>>
        {
            [EState.FramesNormal] = (m) => new CNormalState() { State = m.State, Note = m.Note },
            [EState.NoSignalStream] = (m) => new CNoSignalState() { State = m.State, Note = m.Note },
            [EState.Unauthorized] = (m) => new CUnauthorizedState() { State = m.State, Note = m.Note },
            [EState.StreamInternalError] = (m) => new CErrorState() { State = m.State, Note = m.Note },
            [EState.StreamSetSourceError] = (m) => new CSetSourceErrorState() { State = m.State, Note = m.Note },
            [EState.SwitchOffState] = (m) => new CSwitchOffState() { State = m.State, Note = m.Note },
        };


        public static VideoStates Convert(this VideoState[] models)
        {
            // Converts every element through the table; the second argument to Select is a
            // callback that logs exceptions.
            return new VideoStates(models.Select(i => _mapModel[i.State].Invoke(i), e => LoggerEx.Log(e))
                .ToArray());
        }


        public static CModel Convert(this VideoState models)
        {
            return _mapModel[models.State].Invoke(models);
        }

    }


    public abstract class VideoState
    {
        /// <summary>
        /// Set once at construction; each subclass supplies ErrorState and Note.
        /// </summary>
        public EState State { get; }
        public abstract bool ErrorState { get; }
        public abstract string Note { get; }


        public VideoState(EState state) => State = state;
    }


    internal class NormalFramesState : VideoState
    {
        public override bool ErrorState { get; }
        public override string Note { get; }


        public NormalFramesState() : base(EState.FramesNormal)
        {
            Note = "Stream online";
            ErrorState = false;
        }
    }


    internal class SwitchOffState : VideoState
    {
        public override bool ErrorState { get; }
        public override string Note { get; }


        public SwitchOffState() : base(EState.SwitchOffState)
        {
            Note = "Channel disabled";
            ErrorState = false;
        }
    }


    internal class NoSignalState : VideoState
    {
        public override bool ErrorState { get; }
        public override string Note { get; }


        /// <summary>
        /// The optional state parameter lets the error subclasses below reuse this constructor with
        /// their own enum value, while NoSignalState itself defaults to NoSignalStream.
        /// </summary>
        public NoSignalState(EState state = EState.NoSignalStream) : base(state)
        {
            ErrorState = true;
            Note = "No frames from source";
        }
    }


    internal class InternalErrorState : NoSignalState
    {
        /// <summary>
        /// These are redeclared here, so Note and ErrorState read this class's own values rather
        /// than the ones set by the NoSignalState constructor.
        /// </summary>
        public override bool ErrorState { get; }
        public override string Note { get; }


        public InternalErrorState(string note) : base(EState.StreamInternalError)
        {
            // A null note falls back to the default text.
            Note = note ?? "Internal error";
            ErrorState = true;
        }
    }


    internal class SetSourceErrorState : NoSignalState
    {
        public override bool ErrorState { get; }
        public override string Note { get; }


        public SetSourceErrorState(string note) : base(EState.StreamSetSourceError)
        {
            Note = note ?? "Set video source error";
            ErrorState = true;
        }
    }


    internal class UnauthorizedState : NoSignalState
    {
        public override bool ErrorState { get; }
        public override string Note { get; }


        public UnauthorizedState() : base(EState.Unauthorized)
        {
            Note = "Password required";
            ErrorState = true;
        }
    }



    internal class VideoStateManager : DisposableBase
    {
        private readonly IChannelStateHost _iHost;
        private readonly IScheduler _syncCtx;

        /// <summary>
        /// A BehaviorSubject replays its latest value to each new subscriber, so even before any
        /// SetState call a subscriber gets the seeded normal-frames state.
        /// </summary>
        private readonly ISubject<VideoState> _subjState = new BehaviorSubject<VideoState>(new NormalFramesState());
        private VideoState _currentState = new NormalFramesState();
        public IObservable<VideoState> ObserveState { get; }

        /// <summary>
        /// Passed to every scheduled SetState update and disposed together with the manager.
        /// </summary>
        private readonly CompositeTrack _disposables = new CompositeTrack();


        public VideoStateManager(IChannelStateHost iHost, IScheduler syncCtx) : base(null)
        {
            _iHost = iHost;
            _syncCtx = syncCtx;
            ObserveState = _subjState.ReplayShare();
        }


        /// <summary>
        /// Runs on the given scheduler in a fixed order: it records the state, pushes the contract
        /// model to the host, then publishes, so the host is updated before observers see the
        /// change. If Convert throws for an unmapped state, the host is not updated and nothing is
        /// published.
        /// </summary>
        public void SetState(VideoState state)
        {
            _syncCtx.Invoke(() =>
            {
                _currentState = state;
                _iHost.SetChannelState(state.Convert());
                _subjState.OnNext(_currentState);
            },
            e => LoggerEx.Log(e),
            _disposables);
        }


        protected override void Dispose(bool disposing)
        {
            // Tracked resources are released only when disposing is true.
            if (!disposing)
                return;

            _disposables.Dispose();
        }
    }
}
