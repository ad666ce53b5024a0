/*
 * Holds three observable streams (metadata, event collections and a configured signal) for
 * consumers to read, each assigned by an internal setter; until its setter runs, a property stays
 * null. Disposal releases an owned composite tracker.
 */
using System;
using VAnalytics.Types;
using System.Reactive;
using Ixnotro.Common.Models;
using System.Reactive.Subjects;
using UtilsDisposables;
using VAnalytics;

namespace Player.Pipe.PlayerPipes
{

    public class AnalyticsHost : DisposableBase, IAnalyticsHost
    {
        private readonly CompositeTrack _disposables = new CompositeTrack();

        public AnalyticsHost() : base((string)null)
        {
        }

        public IObservable<VAMetadata> ObserveMetadata { get; private set; }

        public IObservable<EventModelsCollection> ObsEventsCollection { get; private set; }

        public IObservable<Unit> ObserveAnalyticsConfigured { get; private set; }

        /// <summary>
        /// Each call replaces the earlier source rather than merging with it; the same holds for
        /// the other two setters.
        /// </summary>
        internal void AddMetadataSource(IObservable<VAMetadata> observeMetadata)
        {
            ObserveMetadata = observeMetadata;
        }

        internal void AddAnalyticsConfiguredSignal(IObservable<Unit> observeConfigured)
        {
            ObserveAnalyticsConfigured = observeConfigured;
        }

        internal void AddEventsSource(IObservable<EventModelsCollection> observeEvents)
        {
            ObsEventsCollection = observeEvents;
        }

        protected override void Dispose(bool disposing)
        {
            // Skips the release on the finalizer path, so the tracker is disposed only through an
            // explicit Dispose.
            if (disposing == false)
            {
                return;
            }

            _disposables.Dispose();
        }
    }
}
