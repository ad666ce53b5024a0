/*
 * Polls the Win32 last-input time every 500 ms and turns it into a stream that emits true when
 * idle time passes idleThreshold seconds and false when input resumes. Only transitions are
 * emitted, never repeated states.
 */
using System;
using System.Reactive.Linq;
using System.Runtime.InteropServices;
using UtilsDisposables;

namespace UtilsWpf {
    public static class SystemIdleTracker {
        [DllImport("user32.dll")]
        private static extern bool GetLastInputInfo(ref LASTINPUTINFO plii);

        public static IObservable<bool> Run(int idleThreshold) {
            // Converts seconds to milliseconds, the unit of the tick counts compared below.
            var threshold  = idleThreshold * 1000;
            var timerStart = Observable.Interval(TimeSpan.FromMilliseconds(500)).Select(_ => GetIdleTime() > threshold, e => Loggers.LoggerEx.Log(e));
            // Zip pairs the n-th sample with the (n+1)-th and keeps the later value only when the
            // two differ. For example, samples false, false, true emit a single true. The very
            // first sample is never emitted by itself.
            return timerStart.Zip(timerStart.Skip(1), (f, s) => (value: s, unique: f != s)).Where(i => i.unique).Select(i => i.value);
        }

        private static uint GetIdleTime() {
            var lastInPut = new LASTINPUTINFO();
            // GetLastInputInfo requires cbSize to be set to the struct's size before the call.
            lastInPut.cbSize = (uint) Marshal.SizeOf(lastInPut);
            // Both values are milliseconds since startup; unsigned subtraction gives the right
            // difference even after the 32-bit tick count wraps. A failed call counts as zero idle
            // time.
            return GetLastInputInfo(ref lastInPut) ? ((uint) Environment.TickCount - lastInPut.dwTime) : 0;
        }

        private struct LASTINPUTINFO {
            public uint cbSize;
            public uint dwTime;
        }
    }
}
