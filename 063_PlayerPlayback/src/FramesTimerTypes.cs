/*
 * Declares the frames timer contract, which exposes a current FramesState and a stream of
 * FramesActions, and the two enums it uses.
 */
using Loggers;
using System;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;

using UtilsCommon;

using UtilsDisposables;

using ConfigM = System.TimeSpan;
using EAtion = Player.Playback.FramesActions;
using ETick = System.Reactive.Unit;
using EVidState = Player.Playback.FramesState;
using RetOut = System.IObservable<Player.Playback.FramesActions>;


namespace Player.Playback
{
    internal interface IFramesTimer
    {
        FramesState StateId { get; }
        IObservable<FramesActions> ObserveAction { get; }
    }


    internal enum FramesState
    {
        /// <summary>
        /// Initial is -1, set apart from the values 0 to 3 that the other states take.
        /// </summary>
        Initial = -1,

        Disabled = 0,
        Paused = 1,
        Normal = 2,
        NoFrames = 3,
    }


    internal enum FramesActions
    {
        Normal = 0,
        Disabled = 1,
        Nosignal = 2,
        Restart = 3,
        Reboot = 4,
    }
}
