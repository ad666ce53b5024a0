/*
 * Turns incoming timestamps into a sequence that does not go backwards, by adding an offset
 * whenever a value falls below the last one returned.
 */
using System;
using Loggers;

namespace Player.Pipe.PlayerPipes
{
    class HttpTimestamp
    {
        double _lastTimestamp;
        bool _isHttp;
        public double LastTimestamp => _lastTimestamp;

        public HttpTimestamp(string pureSource)
        {
            _isHttp = pureSource?.StartsWith("http") ?? false;
            LoggerEx.Log($"LastTimestamp Initialization is http: {_isHttp}  source: {pureSource}");
        }

        double _diff;
        int count;
        internal double FixTimestamp(double timestamp)
        {
            count++;
            // Example: last 100, incoming 40 and offset 0 give offset 60 and return 100, and the
            // next input of 41 returns 101. An offset above 85400 is dropped, and output restarts
            // from the raw value.
            if (_lastTimestamp > timestamp+_diff)
            {
                _diff = _lastTimestamp - timestamp;
                if(_diff> (24*60*60-1000))
                {
                    _diff = 0;
                    _lastTimestamp = timestamp;
                }
            }

            _lastTimestamp= timestamp + _diff;

            return _lastTimestamp;
        }
    }
}
