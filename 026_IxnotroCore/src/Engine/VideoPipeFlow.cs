/*
 * Launches the external player executable for one channel as the current user and restarts it when
 * it disappears. A ping server on its own event loop feeds _subjPing, and each ping resets a
 * 5-second timer. Each timer tick checks whether the launched process id still resolves and
 * restarts the player if it does not. The current process's watcher and kill hook live in the
 * _processDisposable slot, so Stop, Start and Restart all work by replacing that slot. Session
 * logon events are routed to Restart through a SessionProcessor.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.ServiceProcess;
using Ixnotro.Common.Types;
using Ixnotro.Common.Utils;
using Ixnotro.Core.Configs;
using Ixnotro.Player.IPC;
using Loggers;
using UtilsCommon;
using UtilsDisposables;
using UtilsIPC;

namespace Ixnotro.Core.Engine
{
    internal class VideoPipeFlow : DisposableBase, IVideoFlow
    {
        public const string FileName = "Player.Pipe.exe";
        private readonly IScheduler _syncCtx;
        private readonly IScheduler                  _pingScheduler;
        private readonly ChannelIpcPingServer        _pingHost;
        private readonly CompositeTrack              _disposables = new CompositeTrack();
        private readonly CompositeTrack              _syncDisp = new CompositeTrack();
        public           Id<ICoreChannelConfigModel> Id { get; }

        /// <summary>
        /// Because _subjPing replays its last value, a subscriber that arrives after the first ping
        /// still receives one at once; each ping is logged and reduced to Unit.
        /// </summary>
        public IObservable<Unit> ObserveInit => _subjPing.Select(_ =>
        {
            Loggers.LoggerEx.LogDebug1($"player {Id} sends Init Ping");
            return Unit.Default;
        }, e =>
        {
            Loggers.LoggerEx.LogDebug1(e);
            return;
        }).Select(_ => Unit.Default);

        private SerialTrack _processDisposable = new SerialTrack();
        private Subject<Unit>  _subjRequestInit   = new Subject<Unit>();
        /// <summary>
        /// Replaying one value also lets each new watcher from StartWatch start its timer right
        /// after a restart instead of waiting for the next ping.
        /// </summary>
        private ISubject<Unit> _subjPing = new ReplaySubject<Unit>(1);

        private readonly   StateManager _stateManager;

        /// <summary>
        /// Id of the process started last; zero means nothing was started or the launch failed.
        /// </summary>
        private int _procId;

        /// <summary>
        /// Running while the player process launched last is alive.
        /// </summary>
        public PipeProcessState ProcessState
        {
            get
            {
                try
                {
                    // GetProcessById throws when no process has that id, and the catch turns that
                    // into NotRunning.
                    return _procId != 0 && !Process.GetProcessById(_procId).HasExited
                        ? PipeProcessState.Running
                        : PipeProcessState.NotRunning;
                }
                catch
                {
                    return PipeProcessState.NotRunning;
                }
            }
        }

        public VideoPipeFlow(Id<ICoreChannelConfigModel> id, IScheduler syncCtx
            , IObservable<SessionChangeReason> obsSessions, bool dontRestart
            , StateManager stateManager)
        {
            _stateManager = stateManager;

            _syncCtx = syncCtx;
            Id = id;
            _disposables.Add(_processDisposable);
            _disposables.AddNew<SessionProcessor>(new SessionProcessor(_syncCtx, obsSessions, Restart,
                SessionChangeReason.SessionLogon));

            _pingScheduler = new EventLoopScheduler();
            _pingHost = new ChannelIpcPingServer(_pingScheduler, Id.Value);
            // Pings are handled only once the ping server reports ready, and on its own event
            // loop. The ready signal counts as the first ping, so the watcher starts even when
            // the player never pings.
            _pingHost.ObserveReady.Take(1)
                .SelectMany(_=>_pingHost.ObservePPPing.Select(p => true).StartWith(true))
                .Subscribe(_ =>
                {
                    _subjPing.OnNext(Unit.Default);
                },e => Loggers.LoggerEx.Log(e), _disposables);
        }

        public void StartPipe()
        {
            Start();
        }

        public void StopPipe()
        {
            Stop();
        }

        public void Restart()
        {
            RestartInternal();
        }


        private void RestartInternal()
        {
            Stop();
            Start();
        }

        private void Start()
        {
            try
            {
                // Clearing the slot first releases the previous watcher and kill hook before a new
                // launch. Resetting _procId keeps ProcessState at NotRunning if creation throws.
                _processDisposable.Disposable = null;
                _procId = 0;
                var dat = CreatePlayerPipe();
                _procId = dat.ProcId;
                // If the launch failed, the id here is 0, so each watcher tick throws and
                // restarts; while pings keep arriving, the launch is retried every 5 seconds.
                var disp = StartWatch(dat.ProcId);

                // The watcher is disposed before the kill hook runs, so the process being killed
                // here is not seen by a later tick.
                _processDisposable.Disposable = Disposable.Create(() =>
                {
                    disp.Dispose();
                    dat.Dispose();
                });
            }
            catch (Exception e)
            {
                e.LogChannel(Id.Value);
            }
        }

        private void Stop()
        {
            this.DoSafe<IDisposable>(() => _processDisposable.Disposable = null, e => e.LogChannel(Id.Value));
        }

        /// <summary>
        /// Switch drops the previous interval on each ping, so ticks come 5 seconds after the
        /// latest ping and then every 5 seconds. A tick only checks that the id still resolves to a
        /// process. Any exception, including the one thrown for id 0, leads to a stop and relaunch.
        /// </summary>
        private IDisposable StartWatch(int procId)
        {
            return _subjPing.Select(_ =>
                Observable.Interval(TimeSpan.FromSeconds(5)), e => Loggers.LoggerEx.Log(e)
            ).Switch().Subscribe(_ =>
            {
                try
                {
                    if (procId == 0)
                    {
                        throw new InvalidOperationException("player process not started");
                    }
                    Process.GetProcessById(procId);
                }
                catch
                {
                    RestartInternal();
                }
            }, e => Loggers.LoggerEx.Log(e));
        }

        private ProcessData CreatePlayerPipe()
        {
            const string pipeCommand = FileName;
            var baseDir = AppDomain.CurrentDomain.BaseDirectory;
            CompositeTrack disp = new CompositeTrack();
            var uuid = Guid.NewGuid().ToString();
            var pipe = Path.Combine(baseDir, pipeCommand);
            // A missing executable throws here; Start catches it, so no process and no watcher are
            // created.
            if (!File.Exists(pipe))
            {
                throw new FileNotFoundException("file not exists: " + pipe);
            }

            var si = new global::Player.Contracts.StartInfo(Id.Value, CoreEnvironmentConfig.VaConfigDir,
                Process.GetCurrentProcess().Id, uuid);
            si.ToString();

            long procId = 0;
            try
            {
                // Launch failures are only logged, leaving procId at 0, which the returned
                // ProcessData then carries.
                procId = ProcessExtensions.StartProcessAsCurrentUser(pipeCommand, si.ToString(), baseDir);
                $"PROCESS START id:{procId}".LogDebug1();
            }
            catch (Exception e)
            {
                e.LogChannel(Id.Value);
            }

            // This kill hook runs when the slot is cleared. It kills the process only while it is
            // still running, and it logs rather than throws when the id no longer resolves.
            disp.Add(() =>
            {
                try
                {
                    var proc = Process.GetProcessById((int)procId);
                    if (!(proc?.HasExited ?? true))
                    {
                        proc?.Kill();
                    }
                }
                catch (Exception e)
                {
                    e.LogDebug1();
                }
            }, e => e.LogDebug1());
            return new ProcessData((int)procId, disp);
        }

        private class ProcessData : IDisposable
        {
            private readonly IDisposable cleanup;

            public ProcessData(int procId, IDisposable cleanup)
            {
                ProcId = procId;
                this.cleanup = cleanup;
            }

            public int ProcId { get; }

            public void Dispose()
            {
                cleanup.Dispose();
            }
        }

        protected override void Dispose(bool disposing)
        {
            // When disposing is false, nothing is released.
            if (!disposing)
            {
                return;
            }

            try
            {
                _pingHost?.Dispose(e => e.LogDebug1());
            }
            catch (Exception e)
            {
                e.LogChannel(Id.Value);
            }

            _subjRequestInit?.Dispose(e => e.LogDebug1());
            _pingHost?.Dispose(e => e.LogDebug1());
            _disposables.Dispose(e => e.LogDebug1());
            _syncDisp.Dispose(e => e.LogDebug1());
        }
    }
}
