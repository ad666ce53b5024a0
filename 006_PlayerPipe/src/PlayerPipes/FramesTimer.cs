/*
 * Raises three repeating signals (no-signal, restart and reboot) from Rx interval timers whose
 * periods are derived from noSignalTimeout in seconds. Run, and Reset, which only calls it, builds
 * a new set of three timers. It collects their subscriptions in one CompositeTrack and stores that
 * in _disposable, so every call restarts all three periods from zero. While counter is 0, the
 * no-signal and restart periods are longer, and each Run increments counter. Listeners subscribe
 * through the three Observe properties, which return the subjects directly.
 */
using System;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using UtilsDisposables;

namespace Player.Pipe.PlayerPipes
{
    class FramesTimer : IDisposable
    {

        readonly SerialTrack _disposable = new SerialTrack();

        readonly Subject<System.Reactive.Unit> _subjNoSignal = new Subject<System.Reactive.Unit>();
        readonly Subject<System.Reactive.Unit> _subjRestart = new Subject<System.Reactive.Unit>();
        readonly Subject<System.Reactive.Unit> _subjReboot = new Subject<System.Reactive.Unit>();
        int counter;
        readonly int _noSignalTimeout;

        public IObservable<System.Reactive.Unit> ObserveNoSignal => _subjNoSignal;
        public IObservable<System.Reactive.Unit> ObserveRestart => _subjRestart;
        public IObservable<System.Reactive.Unit> ObserveReboot => _subjReboot;

        public FramesTimer(int counter,int noSignalTimeout)
        {
            this.counter = counter;
            _noSignalTimeout = noSignalTimeout;
        }

        public void Run()
        {
            CompositeTrack disposable = new CompositeTrack();

            // Empties _disposable before the new timers start, so the previous run's set is not
            // held alongside the new one.
            _disposable.Disposable = null;

            int noSignalTime;
            int restartTime;

            // Example with noSignalTimeout 5: the run with counter 0 gives no-signal 10 s, restart
            // 20 s and reboot 41 s, and later runs give 5 s, 15 s and 41 s.
            if (counter == 0)
            {
                noSignalTime = _noSignalTimeout * 2;
                restartTime = _noSignalTimeout * 4;
            }
            else
            {
                noSignalTime = _noSignalTimeout;
                restartTime = _noSignalTimeout * 3;
            }

            int rebootTime = _noSignalTimeout * 8 + 1;

            counter++;

            Observable.Interval(TimeSpan.FromSeconds(noSignalTime))
                .Subscribe(_ => _subjNoSignal.OnNext(System.Reactive.Unit.Default),
                    e => Loggers.LoggerEx.Log(e),
                    disposable);

            Observable.Interval(TimeSpan.FromSeconds(restartTime))
                .Subscribe(_ => _subjRestart.OnNext(System.Reactive.Unit.Default),
                    e => Loggers.LoggerEx.Log(e),
                    disposable);

            Observable.Interval(TimeSpan.FromSeconds(rebootTime))
                .Subscribe(_ => _subjReboot.OnNext(System.Reactive.Unit.Default),
                    e => Loggers.LoggerEx.Log(e),
                    disposable);

            _disposable.Disposable = disposable;
        }

        public void Reset()
        {
            Run();
        }

        public void Dispose()
        {
            _disposable.Dispose(e => Loggers.LoggerEx.Log(e));
        }
    }
}
