/*
 * Rate-limits frames with a stopwatch. Skip returns true until the current mode's interval has
 * elapsed, then restarts the clock and lets one frame through.
 */
using System.Diagnostics;

namespace Player.Pipe.PlayerPipes.VideoProcessors
{
    internal class SkipProcessor : IFramesSkip
    {
        private Stopwatch _sw;
        private bool _isIdle;
        private int skipNormal;
        private int skipIdle;
        private readonly object sync;

        public SkipProcessor(int normalFps, double idleFps, object sync)
        {
            // Integer milliseconds, for example 1000 / 15 = 66 ms, or 1000 / 0.5 = 2000 ms idle.
            skipNormal = 1000 / normalFps;
            skipIdle = (int)(1000 / idleFps);
            this.sync = sync;
            _sw = Stopwatch.StartNew();
        }

        public bool Skip()
        {
            lock (sync)
            {
                var skip = _isIdle ? skipIdle : skipNormal;
                if (_sw.ElapsedMilliseconds < skip) return true;

                _sw.Restart();
                return false;
            }
        }

        public void SetIsIdle(bool isIdle)
        {
            _isIdle = isIdle;
        }
    }
}
