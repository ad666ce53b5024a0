/*
 * Defines the timer states that FramesTimer switches between, and each one builds a fresh cold
 * stream of FramesActions every time ObserveAction is read. The disabled, paused and normal states
 * emit one fixed action half a second after subscription and then every two seconds without end.
 * The no-frames state instead steps through a finite series of no-signal warnings, a restart and
 * finally a reboot, and then completes.
 */
using System;
using System.Reactive.Linq;
using Loggers;

namespace Player.Playback
{
    class DisabledTimerState : IFramesTimer
    {
        public FramesState StateId => FramesState.Disabled;

        public IObservable<FramesActions> ObserveAction => Run();

        private IObservable<FramesActions> Run()
        {
            return Observable
               .Timer(TimeSpan.FromSeconds(0.5), TimeSpan.FromSeconds(2))
               .Select(_ => FramesActions.Disabled);
        }
    }

    class PausedTimerState : IFramesTimer
    {
        public FramesState StateId => FramesState.Paused;

        public IObservable<FramesActions> ObserveAction => Run();

        private IObservable<FramesActions> Run()
        {
            return Observable
               .Timer(TimeSpan.FromSeconds(0.5), TimeSpan.FromSeconds(2))
               .Select(_ => FramesActions.Normal);
        }
    }

    class NormalTimerState : IFramesTimer
    {
        public FramesState StateId => FramesState.Normal;

        public IObservable<FramesActions> ObserveAction => Run();

        private IObservable<FramesActions> Run()
        {
            return Observable
               .Timer(TimeSpan.FromSeconds(0.5), TimeSpan.FromSeconds(2))
               .Select(_ => FramesActions.Normal);
        }
    }

    /// <summary>
    /// Runs the same sequence, but its first warning comes after 0.1 s. SetState compares StateId,
    /// so moving here from _noFramesState, which also reports NoFrames, emits nothing.
    /// </summary>
    class NoFramesImmidiateState : NoFramesTimerState
    {
        public new FramesState StateId => FramesState.NoFrames;

        public NoFramesImmidiateState()
        {
            IsImmidiate = true;
        }
    }

    class NoFramesTimerState : IFramesTimer
    {
        /// <summary>
        /// Holds the seconds between steps, kept within 3 to 15 by CorrectNoSignal.
        /// </summary>
        int noSignalTimeout = 5;

        public NoFramesTimerState()
        {
            IsImmidiate = false;
        }

        public FramesState StateId => FramesState.NoFrames;

        protected bool IsImmidiate
        {
            get; set;
        }

        public IObservable<FramesActions> ObserveAction => Run(noSignalTimeout);

        private IObservable<FramesActions> Run(int nosig)
        {
            noSignalTimeout = CorrectNoSignal(nosig);
            LoggerEx.LogDebug1($"Timer start timeout {noSignalTimeout}");

            // Concat subscribes to each step only after the previous one completes, so the delays
            // add up. With a timeout of 5, Nosignal comes at 10 s, 15 s and 20 s, Restart at 21 s,
            // Nosignal at 26 s and 31 s, and Reboot at 36 s, after which the stream completes.
            return Observable.Concat(
                new[] 
                {
                    GetNosignal(IsImmidiate ? 0.1 : noSignalTimeout * 2),
                    GetNosignal(noSignalTimeout),
                    GetNosignal(noSignalTimeout),
                    GetRestart(1),
                    GetNosignal(noSignalTimeout),
                    GetNosignal(noSignalTimeout),
                    GetReboot(noSignalTimeout),
                });
        }

        public void SetNoSignalTimeout(int nosig)
        {
            noSignalTimeout = CorrectNoSignal(nosig);
        }

        private int CorrectNoSignal(int nosignal)
        {
            // Clamps the value to 3..15, so 1 becomes 3, 20 becomes 15 and 7 stays 7.
            return Math.Max(3, Math.Min(15, nosignal));
        }

        private IObservable<FramesActions> GetRestart(int timeot)
        {
            return Observable
                .Interval(TimeSpan.FromSeconds(timeot))
                .Take(1)
                .Select(_ => FramesActions.Restart);
        }

        private IObservable<FramesActions> GetReboot(int timeot)
        {
            return Observable
                .Interval(TimeSpan.FromSeconds(timeot))
                .Take(1)
                .Select(_ => FramesActions.Reboot);
        }

        /// <summary>
        /// Interval with Take(1) fires once after the delay and then completes, which lets Concat
        /// move on to the next step.
        /// </summary>
        private IObservable<FramesActions> GetNosignal(double timeot)
        {
            return Observable
                .Interval(TimeSpan.FromSeconds(timeot))
                .Take(1)
                .Select(_ => FramesActions.Nosignal);
        }
    }
}
