using Ixnotro.Backup;
using UtilsDisposables;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reactive.Subjects;
using System.Threading;
using System.Threading.Tasks;
using Loggers;

namespace Ixnotro.Common.Utils.HardwareInfo
{
    public class HardwareInfo : IHardwareInfo, IDisposable
    {
        private CancellationTokenSource _cts = new CancellationTokenSource();

        private object _sync = new object();

        private Queue<float> _cpu_data = new Queue<float>(QueueSize);
        
        public IObservable<CpuData> ObserveCpuData => _subjCpuData;

        private const int QueueSize = 60;
        private readonly ISubject<CpuData> _subjCpuData = new Subject<CpuData >();

        public HardwareInfo()
        {
            var pcounter = new PerformanceCounter("Processor", "% Processor Time", "_Total", true);
            pcounter.NextValue(); 

            var tok = _cts.Token;
            Task.Run(async () =>
            {
                while (!tok.IsCancellationRequested)
                {
                    lock (_sync)
                    {
                        var res = 0.0f;

                        try
                        {
                            res = pcounter.NextValue();
                            _cpu_data.Enqueue(res);
                            if (_cpu_data.Count > QueueSize)  _cpu_data.Dequeue();
                        }
                        catch (Exception e)
                        {
                            e.Log();
                        }

                        var data = _cpu_data.ToArray();
                        _subjCpuData.OnNext(new CpuData(res, data));
                    }
                    await Task.Delay(1000, tok);
                }
            });
        }

        public float[] GetCpuStates()
        {
            float[] res = null;
            lock (_sync)
            {
                res = _cpu_data.ToArray();
            }
            return res;
        }

        public float GetAverageCpu()
        {
            var data = GetCpuStates();
            return !data.Any() ? 0 : data.Average();
        }

        public void Dispose()
        {
            _cts.Cancel();
            _cts.Dispose();
        }
    }

    public struct CpuData
    {
        public CpuData(float cpu, float[] cpuStages)
        {
            Cpu = cpu;
            CpuStages = cpuStages;
        }

        public float Cpu { get; set; }
        public float[] CpuStages { get; set; }
    }
}
