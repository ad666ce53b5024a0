/*
 * Exposes three observable streams: the analytics model, metadata and a "configured" signal. Their
 * sources are injected after construction by internal Add methods. Each property stays null until
 * its Add method runs. A later call replaces the earlier source instead of merging with it, so
 * subscribers must read the properties only after wiring.
 */
using System;
using Ixnotro.Common.Models;
using Loggers;
using System.Reactive;
using VAnalytics.CYVIVIA;
using VAnalytics.CYVIVIA.VaConfig;
using VAnalytics.Types;

using System.Collections.Concurrent;
using UtilsCommon;
using UtilsWpf;
using VAnalytics.Config;
using UtilsDisposables;
using Ixnotro.Resources;

namespace Player.Pipe.PlayerPipes.AnalyticsProcessors
{
    public class AnalyticsHost : IAnalyticsHost
    {

        public IObservable<AnalyticsModel> ObserveAnalyticsModel { get; private set; }

        public IObservable<VAMetadata> ObserveMetadata { get; private set; }

        public IObservable<Unit> ObserveAnalyticsConfigured { get; private set; }

        internal void AddAnalyticsModelSignal(IObservable<AnalyticsModel> observeAnalyticsModel)
        {
            ObserveAnalyticsModel = observeAnalyticsModel;
        }

        internal void AddMetadataSource(IObservable<VAMetadata> observeMetadata)
        {
            ObserveMetadata = observeMetadata;
        }

        internal void AddAnalyticsConfiguredSignal(IObservable<Unit> observeConfigured)
        {
            ObserveAnalyticsConfigured = observeConfigured;
        }
    }
}
