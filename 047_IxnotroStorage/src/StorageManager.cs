/*
 * Acts as the storage service front. It builds the database manager, the file storage manager, the
 * data recycler and an IPC server whose requests are bound to the query methods here. Each query
 * is queued through _dbManager.InvokeSafe under its channel id and answered through an
 * AsyncSubject. Snapshot answers are pushed instead on ObserveStorageSnapshot. Run connects the
 * live channel list to file storage, the recyclers and the database. Recycler results become
 * database deletions, and the three activities are merged into one shared stream.
 */
using System;
using System.Linq;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using BrandContract;
using Loggers;
using NotificationService.Contract;
using INotificationService = NotificationService.Contract.INotificationService;
using Ixnotro.Common;
using Ixnotro.Common.Configs;
using Ixnotro.Common.Models;
using Ixnotro.Common.Types;
using Ixnotro.Communication.Common.Types;
using Ixnotro.Core.Configs;
using Ixnotro.Core.Interfaces;
using Ixnotro.Storage.Configs;
using Ixnotro.Storage.DataBase;
using Ixnotro.Storage.FileStorage;
using Ixnotro.Storage.Interfaces;
using Ixnotro.Storage.Interfaces.Types;
using Ixnotro.Storage.IPC;
using static Ixnotro.Storage.Results.DataRecyclerResult;
using UtilsCommon;
using UtilsDisposables;

namespace Ixnotro.Storage
{
    public class StorageManager : IStorageProvider, IStorageServiceProvider
    {
        #region fields
        private readonly IDatabaseManager _dbManager;
        private readonly FileStorageManager _fileStorageManager;
        private readonly DataRecycler _recyclers;
        private readonly StorageIPCServer _ipcServer;
        private readonly StorageConfigManager _storConfMngr;
        /// <summary>
        /// Carries every snapshot answer; each RequestStoredSnapshot call produces one emission,
        /// which is null when the lookup threw.
        /// </summary>
        private readonly ISubject<StorageSnapshotModel> _subjStorageSnapshot = new Subject<StorageSnapshotModel>();
        /// <summary>
        /// Holds the managers, the IPC server, the subscriptions and the handle returned by each
        /// InvokeSafe call.
        /// </summary>
        private readonly CompositeTrack _disposables = new CompositeTrack();
        #endregion
        #region interface implementations

        public IObservable<bool> ObserveReady { get; }
        public IObservable<StorageEventsPack> ObserveStorageEvens { get; }
        public IObservable<StorageSnapshotModel> ObserveStorageSnapshot => _subjStorageSnapshot;
        #endregion
        public StorageManager(IScheduler commonCtx, INotificationService notificationService, IServiceResources resources)
        {
            // The brand id, with 0 passed as the fallback, is turned into a string for the IPC
            // server.
            var brandid = (int)resources.ResourceDictionary.Get("BrandId", (object)0);
            _storConfMngr = _disposables.AddNew(StorageConfigManager.Get());
            _dbManager = _disposables.AddNew(new DatabaseManager(commonCtx, _storConfMngr));
            _fileStorageManager = _disposables.AddNew(new FileStorageManager(commonCtx, resources));
            _recyclers = new DataRecycler(commonCtx, notificationService, resources);
            // Binds each IPC request type to a method here; histogram requests are unpacked from
            // their parameter object.
            var ipcModel = new StorageIPCServerModel(GetEvents, GetRecordings, GetStoredRules, i => GetZoneHistograms(i.IdValue, i.ValueFrom, i.ValueTo, i.Rules));
            _ipcServer = _disposables.AddNew(new StorageIPCServer(commonCtx, ipcModel, brandid.ToString()));
            ObserveReady = _ipcServer.ObserveReady.ReplayShare();
            // Snapshot requests from the client have no reply pipe: the answer goes out on
            // ObserveStorageSnapshot.
            _ipcServer.ObserveRequestStorageSnapshot.Select(i => i.Value1)
                .Subscribe(i => RequestStoredSnapshot(i.ChanId, i.Index, i.CloudIndex, i.CloudTime, i.Time), e => e.Log(), _disposables);
            // The same file storage event stream is also fed to the database in Run.
            ObserveStorageEvens = _fileStorageManager.ObserveStorageEvents;
        }

        /// <summary>
        /// Nothing runs until the returned stream is subscribed; Share lets several subscribers use
        /// one running pipeline.
        /// </summary>
        public IObservable<Unit> Run(IObservable<IVideoChannel[]> obsCollectionChanged)
        {
            var fileStorageWork = _fileStorageManager.Start(obsCollectionChanged);
            // The recyclers need only the channel ids, not the channel objects.
            var channelIds = obsCollectionChanged.Select(i => i.Select(c => c.Id).ToArray());
            // Match splits recycler results. The first branch removes the reported media from the
            // database, and the second deletes rows older than the given time. Both are queued
            // under the channel's id and mapped to Unit, so the merged stream only signals
            // progress.
            var recyclersWork = _recyclers.Start(channelIds).Select(i => i.Match(
                                                                                 m =>
                                                                                 {
                                                                                     _disposables.Add(_dbManager?.InvokeSafe(m.Id.Value, () => { _dbManager?.RemoveMedia(m); }));
                                                                                     return Unit.Default;
                                                                                 },
                                                                                 it =>
                                                                                 {
                                                                                     _disposables.Add(_dbManager?.InvokeSafe(it.Id.Value,
                                                                                                                             () => { _dbManager?.RemoveOlder(it.Id.Value, it.Value); }));
                                                                                     return Unit.Default;
                                                                                 }));
            // The database consumes the channel list and every storage event produced by file
            // storage.
            var databaseWork = _dbManager.Start(obsCollectionChanged, _fileStorageManager.ObserveStorageEvents).Select(_ => Unit.Default);
            return Observable.Merge(databaseWork, recyclersWork, fileStorageWork).Share();
        }

        /// <summary>
        /// The result is not returned. It is queued per channel and later pushed on
        /// ObserveStorageSnapshot.
        /// </summary>
        public void RequestStoredSnapshot(string chanId, int index, string cloudIndex, string cloudTime, DateTime time)
        {
            _disposables.Add(_dbManager?.InvokeSafe(chanId, () =>
                {
                    StorageSnapshotModel res = null;
                    // Exceptions leave res null, yet it is still emitted, so a caller waiting on
                    // ObserveStorageSnapshot always gets a reply. A missing database record passes
                    // a null file name to GetStoredSnapshot.
                    try
                    {
                        var m = _dbManager.GetSnapshotData(chanId, index, time);
                        LoggerEx.LogDebug1($"snap model: {m?.FullFileName ?? "NULL"}");
                        res = _fileStorageManager.GetStoredSnapshot(chanId, index, cloudIndex, cloudTime, m?.FullFileName, time);
                        LoggerEx.LogDebug1($"storage data == null?  {res?.Value == null}");
                    }
                    catch (Exception ex)
                    {
                        ex.Log();
                    }
                    _subjStorageSnapshot?.OnNext(res);
                }));
        }

        public void SetSnapshotsPath(string snapPath)
        {
            // ChannelDataRecycler reads the snapshot root from this manager's config stream and
            // ignores blank values.
            _storConfMngr.SetSnapshotPath(snapPath);
        }

        public void SetRecordingsPath(string recPath)
        {
            // ChannelDataRecycler derives per-channel recording folders from this root when no
            // channel override is set.
            _storConfMngr.SetRecordingPath(recPath);
        }

        public IObservable<RuleModel[]> GetStoredRules(string chanId)
        {
            Console.WriteLine($"GetStoredRules for chan: {chanId}");
            // An AsyncSubject holds its single value until completion, so a caller that subscribes
            // after the queued work has finished still receives the rules.
            var subjRet = new AsyncSubject<RuleModel[]>();
            _disposables.Add(_dbManager?.InvokeSafe(chanId, () =>
                {
                    subjRet.OnNext(_dbManager.GetStoredRules(chanId));
                    subjRet.OnCompleted();
                }));
            return subjRet.Take(1);
        }

        public IObservable<ZoneHistogram[]> GetZoneHistograms(string idValue, DateTime valueFrom, DateTime valueTo, Guid[] rules)
        {
            return Observable.Return(Array.Empty<ZoneHistogram>());
        }

        public IObservable<StorageEventModel[]> GetEvents(string chanId, StatisticsFiltersModel filter)
        {
            // Returned without Take(1); completion of the AsyncSubject already ends the stream
            // after one value.
            var subj = new AsyncSubject<StorageEventModel[]>();
            _disposables.Add(_dbManager?.InvokeSafe(chanId, () =>
                {
                    var data = _dbManager.GetEvents(chanId, filter);
                    subj.OnNext(data);
                    subj.OnCompleted();
                }));
            return subj;
        }

        public IObservable<MediaStoragePackModel[]> GetRecordings(string chanId, StatisticsFiltersModel filter)
        {
            LoggerEx.Log($"GetRecordings for chan: {chanId}");
            var subjRet = new AsyncSubject<MediaStoragePackModel[]>();
            _disposables.Add(_dbManager?.InvokeSafe(chanId, () =>
                {
                    // Only the From and To bounds of the filter are used for recordings.
                    var data = _dbManager.GetRecordings(chanId, filter.From, filter.To);
                    subjRet.OnNext(data);
                    subjRet.OnCompleted();
                }));
            return subjRet.Take(1);
        }

        public void Dispose()
        {
            // Releases the managers, the IPC server, the subscriptions and the queued-work handles
            // together.
            _disposables.Dispose(e => e.Log());
        }
    }
}
