using System;
using System.Reactive;
using Ixnotro.Common.Models;
using Ixnotro.Common.Plugins;
using Player.Contracts.VariousAnalytics.Remote;
using VAnalytics.Types;
using VAnalytics.Types.Commands;
using VAnalytics.Types.Events;
using VAnalytics.Types.RulesEngine.Common;
using VAnalytics.Types.RulesEngine.IO.Parameters;
using AnalyticsUtils = Player.Pipe.PlayerPipes.AnalyticsProcessors.Utils.AnalyticsUtils;

namespace Player.Pipe.PlayerPipes.AnalyticsProcessors
{
  public interface IAnalyticsHost
  {
    /// <summary>
    /// Streams whose emission timing and completion are set by the implementer.
    /// </summary>
    IObservable<AnalyticsModel> ObserveAnalyticsModel { get; }
    IObservable<VAMetadata> ObserveMetadata { get; }
    /// <summary>
    /// Carries no payload. Only the moment of emission matters.
    /// </summary>
    IObservable<Unit> ObserveAnalyticsConfigured { get; }
  }
}
