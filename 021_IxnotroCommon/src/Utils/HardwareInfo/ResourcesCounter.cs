using Loggers;
using UtilsCommon;
using UtilsDisposables;
using System;
using System.Diagnostics;
using System.Linq;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Windows;

namespace Ixnotro.Common.Utils.HardwareInfo
{
    public class ResourcesCounter
    {
        private readonly IScheduler _ctx;
        private readonly PerformanceCounter _cpuCounter;
        private readonly PerformanceCounter _ramCounter;

        public IObservable<float> ObserveCpu => Observable.Interval(TimeSpan.FromSeconds(5)).ObserveOnSafe(_ctx).Select(_ => _cpuCounter.NextValue(), e => e.Log()).DoSafe(c => $"CPU: {c}".LogDebug1(), e => e.Log());
        public IObservable<float> ObserveMemory => Observable.Interval(TimeSpan.FromSeconds(5)).ObserveOnSafe(_ctx).Select(_ => _ramCounter.NextValue(), e => e.Log());

        public ResourcesCounter(IScheduler ctx)
        {
            _ctx = ctx;

            var procName = Process.GetCurrentProcess().ProcessName;
            var procPid = Process.GetCurrentProcess().Id;
            var procCategory = new PerformanceCounterCategory("Process");
            var instances = procCategory.GetInstanceNames();
            var procId = string.Empty;
            foreach (var instance in instances)
            {
                if (!instance.StartsWith(procName)) continue;
                using (var idProcess = new PerformanceCounter("Process", "ID Process", instance, true))
                {
                    if (procPid == (int)idProcess.RawValue)
                    {
                        procId = instance;
                        break;
                    }
                }
            }
            $"start cpu& memory counter for {procName}".Log();
            _cpuCounter = new PerformanceCounter("Process", "% Processor Time", procId);
            _ramCounter = new PerformanceCounter("Process", "Private Bytes", procId);
        }

        public IObservable<double> GetAverageCpu(int count)
        {
            return ObserveCpu.Buffer(count).Select(it => it.Aggregate(0.0, (a, v) => a + Math.Round(((v / Environment.ProcessorCount)), 2) ) / count);
        }

        public IObservable<double> GetAverageMem(int count)
        {
            return ObserveMemory.Buffer(count).Select(it => it.Aggregate(0.0, (a, v) => a + Math.Round((v / 1024 / 1024), 2)) / count);
        }
    }
}
