/*
 * Passes storage queries for events, recordings, stored rules and zone histograms, plus snapshot
 * requests, to a storage IPC client and returns that client's observables unchanged. The
 * constructor builds the client on its own event-loop scheduler and registers it in the composite
 * track, so disposing the proxy disposes the client.
 */
using Ixnotro.Common.Types;
using Ixnotro.Common.Ui.Control.VideoFilesList;
using Ixnotro.Communication.Common.Types;
using Ixnotro.Storage.Interfaces;
using Ixnotro.Storage.Interfaces.Types;
using System;
using System.Reactive.Concurrency;
using UtilsCommon;
using UtilsDisposables;

using Ixnotro.Storage.IPC;

using Ixnotro.Common.Models;

using Loggers;

namespace Ixnotro.Storage.Proxy
{
    public class StorageProviderProxy : DisposableBase, IStorageProvider, IArchiveDataProvider
    {
        public IObservable<bool> ObserveReady { get; }

        private readonly CompositeTrack _disposables = new CompositeTrack();

        private readonly StorageIPCClient _ipcClient;

        private readonly IScheduler _ctx;

        public StorageProviderProxy(int brandId)
        {
            // Rx's EventLoopScheduler runs work on one dedicated thread, and this proxy hands it
            // only to its IPC client.
            _ctx = new EventLoopScheduler();

            // The brand id travels as text, so brand 7 becomes "7".
            _ipcClient = _disposables.AddNew(new StorageIPCClient(_ctx, brandId.ToString()));

            ObserveReady = _ipcClient.ObserveReady.ReplayShare();
        }

        public IObservable<StorageEventModel[]> GetEvents(string idValue, StatisticsFiltersModel getEventsFilter)
        {
            this.LogDebug("SendStorageGetEvents Filter: " + getEventsFilter);

            // The null-conditional length means a null array logs an empty count instead of
            // throwing.
            return _ipcClient.SendStorageGetEvents(idValue, getEventsFilter).DoSafe(i => this.LogDebug("Events received: " + i?.Length), e => e.Log());
        }

        public IObservable<MediaStoragePackModel[]> GetRecordings(string idValue, StatisticsFiltersModel filter)
        {
            this.Log("SendStorageGetRecordings");

            return _ipcClient.SendStorageGetRecordings(idValue, filter);
        }

        public IObservable<MediaStoragePackModel[]> GetRecordings(string idValue, DateTime from, DateTime to)
        {
            // Only From and To are set, and every other filter field keeps its default before
            // delegating.
            var filter = new StatisticsFiltersModel()
            {
                From = from,
                To = to
            };

            return GetRecordings(idValue, filter);
        }

        public IObservable<RuleModel[]> GetStoredRules(string idValue) => _ipcClient.SendStorageGetRules(idValue);

        public IObservable<ZoneHistogram[]> GetZoneHistograms(string idValue, DateTime valueFrom, DateTime valueTo, Guid[] rules)
        {
            return _ipcClient.SendStorageGetZoneHistograms(new StatisticsZoneHistogramFilterModel(idValue, valueFrom, valueTo, rules));
        }

        public void RequestStoredSnapshot(string chanId, int index, string cloudIndex, string cloudTime, DateTime time)
        {
            // Nothing is returned, so any reply to the snapshot request is not observed here.
            _ipcClient.SendRequestStorageSnapshot(new StatisticsRequestSnapshotFiltersModel(chanId, index, cloudIndex, cloudTime, time));
        }

        protected override void Dispose(bool disposing)
        {
            // The finalizer path (disposing false) releases nothing.
            if (!disposing) return;

            // Errors raised while disposing tracked items are logged.
            _disposables.Dispose(e => e.Log());
        }
    }
}
