/*
 * Picks one of five frame-timer states and exposes that state's action stream as a single
 * observable. Start, SetDisabledImmediately, SetPaused and Frame all go through SetState, which
 * pushes the new state into a BehaviorSubject. ObserveAction switches to that state's timer
 * stream, so only the current state's actions are delivered and each real state change restarts
 * its timers. The disabled state blocks SetPaused and Frame, and the paused state blocks Frame.
 */
using System;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using Loggers;
using UtilsDisposables;

namespace Player.Playback
{
    class FramesTimer
    {
        private readonly ISubject<IFramesTimer> _subjFrameTimer;
        readonly DisabledTimerState _disabledState;
        readonly NoFramesTimerState _noFramesState;
        readonly NoFramesImmidiateState _noFrameImmidiateState;
        readonly PausedTimerState _pausedState;
        readonly NormalTimerState _normalState;

        IFramesTimer _workingState;


        public IObservable<FramesActions> ObserveAction
        {
            // Switch drops the previous state's subscription when a new state arrives, and the
            // BehaviorSubject hands late subscribers the current state at once.
            get { return ObserveCurrentFramesState.Select(i => i.ObserveAction, _ => LoggerEx.Log(_)).Switch(); }
        }

        private IObservable<IFramesTimer> ObserveCurrentFramesState { get; }

        public FramesTimer()
        {
            _disabledState = new DisabledTimerState();
            _noFramesState = new NoFramesTimerState();
            _normalState = new NormalTimerState();
            _pausedState = new PausedTimerState();

            _noFrameImmidiateState = new NoFramesImmidiateState();
            _subjFrameTimer = new BehaviorSubject<IFramesTimer>(_noFramesState);
            ObserveCurrentFramesState = _subjFrameTimer;
        }

        internal void Start(int nosignalTimer, bool disabled, bool paused)
        {
            // This is set even when the chosen state is not no-frames, so a later move to
            // _noFramesState uses the new timeout.
            _noFramesState.SetNoSignalTimeout(nosignalTimer);

            var state = 
                disabled 
                ? _disabledState 
                : paused 
                    ? _pausedState
                    : (IFramesTimer)_noFramesState;

            var str = state?.GetType().Name ?? "NULL";
            LoggerEx.LogDebug1(Environment.NewLine + "Timer started state " + str);

            SetState(state);
        }

        internal void SetDisabledImmediately(bool disabled)
        {
            if (disabled)
            {
                SetState(_disabledState);

            }
            else
            {
                SetState(_noFrameImmidiateState);
            }
        }

        internal void SetPaused(bool paused)
        {
            // While disabled, only SetDisabledImmediately or Start can change the state.
            if (_workingState is DisabledTimerState)
            {
                return;
            }

            IFramesTimer state =
                paused
                    ? _pausedState
                    : (IFramesTimer)_noFramesState;

            SetState(state);
        }

        internal void Frame(bool isFrame)
        {
            if (_workingState is DisabledTimerState)
            {
                return;
            }

            if (_workingState is PausedTimerState)
            {
                return;
            }

            // Repeated Frame(true) or Frame(false) calls keep the same state, so SetState ignores
            // them and the running timer stream is not restarted.
            if (isFrame)
            {
                SetState(_normalState);
            }
            else
            {
                SetState(_noFramesState);
            }
        }

        private void SetState(IFramesTimer state)
        {
            // _workingState starts null, so the first call always emits, even for _noFramesState,
            // which the subject already holds.
            if ((int?)_workingState?.StateId == (int)state.StateId)
            {
                return;
            }
            LoggerEx.Log($"{Environment.NewLine}Set playback state: {state.StateId}");

            _workingState = state;
            _subjFrameTimer.OnNext(_workingState);
        }
    }
}
