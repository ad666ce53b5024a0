/*
 * Feeds a CPU panel from the hardware-info stream. Start subscribes on the caller's
 * synchronization context. Each sample then updates the current percentage and a short history
 * list that the view binds to.
 */
using System;
using System.Linq;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Threading;
using System.Windows;
using Ixnotro.Common.Ui;
using Ixnotro.Common.Ui.Interfaces;
using Ixnotro.Common.Utils.HardwareInfo;
using Ixnotro.Core.Interfaces.Permissions;
using Ixnotro.Resources;
using ValvoNia.Interfaces;
using Loggers;
using DravoDor.Configs;
using DravoDor.Results;
using Updater;
using UtilsCommon;
using UtilsDisposables;
using UtilsWpf;
using ILicenseManager = ValvoNia.Interfaces.ILicenseManager;
using Version = System.Version;

namespace DravoDor.Windows.ViewModels
{
  public class CpuUsageViewModel : DependencyObject
  {
    public static readonly DependencyProperty CPUProperty = PropDpEx.Register("CPU");

    private readonly IHardwareInfo _hwinfo;

    public int CPU
    {
      get => (int)GetValue(CPUProperty);
      set => SetValue(CPUProperty, value);
    }
    /// <summary>
    /// Holds up to 20 integer readings, replaced as a whole on each sample.
    /// </summary>
    public FastObservableCollection<int> CpuUsages { get; }

    public CpuUsageViewModel(IHardwareInfo hwinfo)
    {
      CpuUsages = new FastObservableCollection<int>();
      this._hwinfo = hwinfo;
    }
    internal IDisposable Start()
    {
      // Start must run on the UI thread. The dependency property set in UpdateData and the bound
      // collection have to be updated there.
      var syncCtx = SynchronizationContext.Current;

      // Errors are only logged. After an error the subscription ends and the panel keeps its last
      // values.
      return _hwinfo.ObserveCpuData.ObserveOnSafe(syncCtx)
        .Subscribe(
          data => { UpdateData(data); },
          e => { LoggerEx.Log(e); }
        );
    }

    private void UpdateData(CpuData data)
    {
      // Reverse then Take(20) keeps the last 20 stages in reverse order. With 30 stages numbered
      // 1..30, this gives 30, 29, …, 11. Fewer than 20 stages are all kept.
      var cpus = data.CpuStages.Reverse().Take(20).ToArray();

      CpuUsages.ReplaceCollection(cpus.Select(it => (int)it));
      // The cast drops the fraction, so 42.9 shows as 42.
      CPU = (int)data.Cpu;
    }
  }


  public class Creds
  {
    public string Email { get; set; }
    public string Password { get; set; }
  }
}
