/*
 * Contract exposing three observable streams: AnalyticsModel values, VAMetadata values, and a Unit
 * signal for analytics configuration.
 */
using System;
using System.Reactive;
using Ixnotro.Common.Models;
using VAnalytics.Types;

namespace Player.Pipe.PlayerPipes.AnalyticsProcessors
{
  public interface IAnalyticsHost
  {
    IObservable<AnalyticsModel> ObserveAnalyticsModel { get; }
    IObservable<VAMetadata> ObserveMetadata { get; }
    IObservable<Unit> ObserveAnalyticsConfigured { get; }
  }
}
