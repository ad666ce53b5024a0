using System;
using System.Reactive.Subjects;

namespace Player.Playback
{
    /// <summary>
    /// Reports a single frame-rate sample, the count from the last full one-second window (or the rate
    /// measured so far if no window has completed), once the fiftieth frame arrives; later frames are
    /// ignored until Reset.
    /// </summary>
    class FpsCounter
    {
        int fpsCounter;
        int _lastTick;
        int _lastFrameRate;
        int _frameRate;
        readonly ISubject<double> _subjVideoFps = new ReplaySubject<double>(1);
        
        public IObservable<double> ObserveVideoFps
        {
            get { return _subjVideoFps; }
        }

        public void Reset ()
        {
            fpsCounter = 0;
            _lastFrameRate = 0;
            _lastTick = 0;
            _frameRate = 0;
        }

        public void NewFrame()
        {
            if (fpsCounter > 50)
                return;

            // Environment.TickCount wraps, but the subtraction still gives the elapsed time across
            // the wrap.
            if (Environment.TickCount - _lastTick >= 1000)
            {
                _lastFrameRate = _frameRate;
                _frameRate = 0;
                _lastTick = Environment.TickCount;
            }

            _frameRate++;
            fpsCounter++;

            if (fpsCounter == 50)
            {
                int elapsed = Environment.TickCount - _lastTick;
                _subjVideoFps.OnNext(_lastFrameRate != 0 ? _lastFrameRate : _frameRate * 1000.0 / Math.Max(elapsed, 1));
            }
        }
    }
}
