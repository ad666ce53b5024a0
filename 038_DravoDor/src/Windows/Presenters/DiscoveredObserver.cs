/*
 * Wraps a devices-panel presenter so it can run where the caller expects a panels result. It
 * builds the presenter from the engine, permission stream and scheduler, then hides every value it
 * emits.
 */
using Ixnotro.Core.Interfaces;
using PanelDevices;
using System;
using System.Linq;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using Ixnotro.Common.Ui.Interfaces;
using DravoDor.Results;

namespace DravoDor.Windows.Presenters {
  public class DiscoveredObserver {
    private readonly IScheduler _ctx;
    private readonly PanelDevicesPresenter _devicesPresenter;

    public DiscoveredObserver(ILorvetiaEngine engine, IObservable<bool> obsPermitted, IScheduler ctx) {
      this._ctx = ctx;
      this._devicesPresenter = new PanelDevicesPresenter(engine, obsPermitted, ctx );
    }

    public IObservable<DravoDor.Results.PanelsResult.Result> Start(IContentPresenter iDiscoveredPresenter) {
      // Every emission becomes SkipReturn, so the caller gets no data from the panel, only the
      // signal that it emitted. Completion and errors still pass through unchanged.
      return _devicesPresenter.Start( iDiscoveredPresenter ).Select( it => PanelsResult.Result.SkipReturn() );
    }
  }
}
