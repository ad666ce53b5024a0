/*
 * Samples this process's CPU time and private memory through Windows performance counters and
 * publishes them as Rx streams. The constructor finds the counter instance that belongs to the
 * current process and builds both counters on it. The raw streams sample every five seconds on the
 * scheduler passed in. The averaging methods group those samples into fixed-size batches.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using Loggers;
using UtilsCommon;
using UtilsDisposables;

namespace Ixnotro.Common.Utils
{
    public class ResourcesCounter
    {
        private readonly IScheduler _ctx;
        private readonly PerformanceCounter _cpuCounter;
        private readonly PerformanceCounter _ramCounter;

        /// <summary>
        /// Each read of this property builds a new interval, so each subscription gets its own
        /// five-second timer. Both timers read the same shared counter object.
        /// </summary>
        public IObservable<float> ObserveCpu => Observable.Interval(TimeSpan.FromSeconds(5))
            .ObserveOnSafe(_ctx)
            .Select(_ => _cpuCounter.NextValue(), ex => ex.Log());

        public IObservable<float> ObserveMemory => Observable.Interval(TimeSpan.FromSeconds(5))
            .ObserveOnSafe(_ctx)
            .Select(_ => _ramCounter.NextValue(), ex => ex.Log());

        public ResourcesCounter(IScheduler ctx)
        {
            _ctx = ctx;

            // Several processes can share a name, and their counter instances then differ only by
            // a suffix. Each instance whose name starts with this process name has its "ID
            // Process" raw value compared with our PID until one matches.
            var currentAppName = Process.GetCurrentProcess().ProcessName;
            var currentAppPid = Process.GetCurrentProcess().Id;
            var currentAppInstanceName = string.Empty;

            var category = new PerformanceCounterCategory("Process");
            foreach (var instance in category.GetInstanceNames())
            {
                if (!instance.StartsWith(currentAppName))
                    continue;
                using (var counter = new PerformanceCounter("Process", "ID Process", instance, true))
                    if (currentAppPid == (int)counter.RawValue)
                    {
                        currentAppInstanceName = instance;
                        break;
                    }
            }

            $"start cpu& memory counter for {currentAppName}".Log();

            _cpuCounter = new PerformanceCounter("Process", "% Processor Time", currentAppInstanceName);
            _ramCounter = new PerformanceCounter("Process", "Private Bytes", currentAppInstanceName);
        }

        /// <summary>
        /// Emits once per count samples, so once every 5 × count seconds. Example with count 3 on 4
        /// processors: readings 40, 80, 120 become 10, 20, 30, which sum to 60 and average to 20.
        /// </summary>
        public IObservable<double> GetAverageCpu(int count) => ObserveCpu.Buffer(count).Select(it =>
            it.Aggregate(0d, (a, v) => a + Math.Round(v / Environment.ProcessorCount, 2)) / count);

        /// <summary>
        /// Divides by 1024 twice, so each reading is in mebibytes. Example: 209715200 bytes becomes
        /// 200.
        /// </summary>
        public IObservable<double> GetAverageMem(int count) => ObserveMemory.Buffer(count).Select(it =>
            it.Aggregate(0d, (a, v) => a + Math.Round(v / 1024.0f / 1024.0f, 2)) / count);
    }
}
