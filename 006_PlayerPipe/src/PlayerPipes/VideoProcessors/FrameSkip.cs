/*
 * Switches frame throttling between a normal and an idle rate according to system idleness. Run
 * maps each idle-timeout value to an idle-state stream, where 0 means never idle, and follows only
 * the newest one. Each idle state goes to ObserveIdle and to every SkipProcessor handed out by
 * GetProcessor. All processors share this class's lock object.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Windows;
using System.Windows.Threading;
using Ixnotro.Core.Interfaces.Permissions;
using Loggers;
using UtilsDisposables;
using UtilsWpf;

namespace Player.Pipe.PlayerPipes.VideoProcessors
{
    internal class FrameSkip
    {
        private readonly object _sync = new object();

        private List<SkipProcessor> _processors = new List<SkipProcessor>();
        private readonly ISubject<bool> _subjIdle = new Subject<bool>();
        private readonly int normalFps;
        private readonly double idleFps;

        public IObservable<bool> ObserveIdle => _subjIdle;

        public FrameSkip(int normalFps, double idleFps)
        {
            this.normalFps = normalFps;
            this.idleFps = idleFps;
        }

        public IDisposable Run(IObservable<int> idleTimeout)
        {
            return idleTimeout
                .Select(i => i == 0
                    ? Observable.Return(false)
                    : SystemIdleTracker.Run(i), e => e.Log())
                .Switch().Subscribe(i =>
                {
                    _subjIdle.OnNext(i);
                    // Skip locks this same object, so an idle change never lands midway through a
                    // processor's check.
                    lock (_sync) _processors.ForEach(p => p.SetIsIdle(i));
                }, e => e.Log());
        }

        public IFramesSkip GetProcessor()
        {
            // A processor created between idle changes runs at the normal rate until the next
            // state arrives.
            SkipProcessor res =new SkipProcessor(normalFps,idleFps,_sync);
            
            lock (_sync) _processors.Add(res);
            return res;
        }
    }
}
