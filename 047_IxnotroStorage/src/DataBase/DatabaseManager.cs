/*
 * Keeps one LiteDB-backed channel database per video channel and routes per-channel storage calls
 * to it by channel id. Start subscribes to storage config changes and, for each new database path,
 * follows the channel list; every list it receives goes to SyncByChannels, which opens databases
 * for new channels and drops those whose channel is gone. Each database is built by a
 * DbConstructor, which feeds it that channel's event packs and latest analytics model and gives it
 * its own event-loop scheduler. Read and delete calls look up the database by string id and return
 * null or an empty array when none is open.
 */
using System;
using System.Linq;
using System.Linq.Expressions;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Reactive.Subjects;

using Ixnotro.Common.Configs;
using Ixnotro.Common.Models;
using Ixnotro.Common.Records;
using Ixnotro.Common.Types;
using Ixnotro.Core.Interfaces;
using Ixnotro.Core.Interfaces.Records;
using Ixnotro.Storage.Configs;
using Ixnotro.Storage.Interfaces;
using Ixnotro.Storage.Interfaces.Types;

using LiteDB;

using UtilsCommon;
using UtilsDisposables;

using Loggers;

namespace Ixnotro.Storage.DataBase
{
    public sealed class DatabaseManager : DisposableBase, IDatabaseManager
    {
        /// <summary>
        /// Cap passed to every GetEvents call, so one query returns at most this many events.
        /// </summary>
        private const int MaxEventsCount = 10000;

        private const string DataBaseName = "Database";

        /// <summary>
        /// Open databases keyed by channel id; removing an entry or disposing the dictionary
        /// disposes the DbConstructor and its ChannelDB.
        /// </summary>
        private readonly DisposableDictionary<Id<ICoreChannelConfigModel>, DbConstructor> _dataBases =
            new DisposableDictionary<Id<ICoreChannelConfigModel>, DbConstructor>();

        private readonly StorageConfigManager _confManagerStorage;

        private readonly IScheduler _syncCommonCtx;

        /// <summary>
        /// Path the open databases were created under; null until the first sync, and compared on
        /// later syncs to detect a path change.
        /// </summary>
        private string _currentDbPath;

        public DatabaseManager(IScheduler commonCtx, StorageConfigManager confMngr) : base(null)
        {
            _syncCommonCtx = commonCtx;
            _confManagerStorage = confMngr;
        }

        /// <summary>
        /// Nothing reaches subscribers, since each projection yields default and the last filter
        /// drops it; subscribing is what starts the syncing. Switch drops the channel-list
        /// subscription of the previous path, so channel lists are only synced against the latest
        /// configured path.
        /// </summary>
        public IObservable<Id<ICoreChannelConfigModel>> Start(
            IObservable<IVideoChannel[]> obsCollectionChanged, IObservable<StorageEventsPack> emitter)
        {
            var obsStart = _confManagerStorage
                .ObserveConfig
                .Where(i => i.Current != i.Previous, e => e.Log())
                .Select(i => i.Current.DataBasePath, e => e.Log())
                .Select(path => obsCollectionChanged.Select(it =>
                    {
                        SyncByChannels(it, path, emitter);
                        return default(Id<ICoreChannelConfigModel>);
                    }
                ), e => e.Log())
                .Switch();

            return Observable
                .Merge(obsStart)
                .Where(it => it != null);
        }

        /// <summary>
        /// Returns null when no database is open for strId, and nothing is run.
        /// </summary>
        public IDisposable InvokeSafe(string strId, Action act) =>
            GetDbFor(strId)?.InvokeSafe(act);

        private void SyncByChannels(IVideoChannel[] actualChannels, string dbPath, IObservable<StorageEventsPack> emitter)
        {
            // Diffs the open databases against the current channel list by id: channels without a
            // database are added, databases whose channel vanished are removed, and existing ones
            // are reopened only when the database path changed.
            if (_currentDbPath != null && _currentDbPath != dbPath)
            {
                // Keys are copied to an array first because removing entries while enumerating the
                // live key collection is not allowed; after this loop UpdateJoin sees no keys, so
                // every current channel is re-added under the new path.
                foreach (var stale in _dataBases.Keys.ToArray())
                {
                    _dataBases.Remove(stale);
                }
            }
            _currentDbPath = dbPath;
            // Joins open keys with channel ids; ToAdd yields channels with no open database,
            // ToRemove yields keys whose channel is absent.
            var update = _dataBases.Keys.UpdateJoin(actualChannels, i => i, i => i.Id);
            update.ToAdd.ForEach(
                chan =>
                {
                    // Each database sees only the packs whose ChannelId matches its channel,
                    // handed over as arrays of events.
                    var eventsObs = emitter.Where(i => i.ChannelId == chan.Id).Select(it => it.Events.ToArray());
                    var dbConstructor = new DbConstructor(
                        _syncCommonCtx, DataBaseName, chan.Id.ToString(), dbPath, eventsObs, chan);

                    // The constructor opens the database at once, so a failing channel is logged
                    // per item and does not stop the others.
                    _dataBases.Add(chan.Id, dbConstructor);
                },
                it => it.Log());
            update.ToRemove.ForEach(
                it => _syncCommonCtx.Schedule(() =>
                {
                    try
                    {
                        // The indexer throws if the key was removed in the meantime, which lands
                        // in the catch.
                        _dataBases[it].DB.RemoveDb();
                        _dataBases.Remove(it);
                    }
                    catch (Exception e)
                    {
                        e.Log();
                    }
                }),
                e => e.Log());
        }

        /// <summary>
        /// These wrappers return null or an empty array when no database is open for the id or its
        /// creation failed.
        /// </summary>
        public MediaStoragePack GetSnapshotData(string strId, int index, DateTime time) =>
            GetDbFor(strId)?.GetSnapshotData(index, time);

        public RuleModel[] GetStoredRules(string strId) =>
            GetDbFor(strId)?.GetStoredRules() ?? new RuleModel[] { };

        public StorageEventModel[] GetEvents(string strId, StatisticsFiltersModel filter) =>
            GetDbFor(strId)?.GetEvents(filter, MaxEventsCount) ?? new StorageEventModel[] { };

        public MediaStoragePackModel[] GetRecordings(string strId, DateTime from, DateTime to) =>
            GetDbFor(strId)?.GetRecordings(from, to) ?? new MediaStoragePackModel[] { };

        public void RemoveOlder(string strId, DateTime time) =>
            GetDbFor(strId)?.RemoveOlder(time);

        /// <summary>
        /// The record's id is turned into a string and parsed back by GetDbFor, so both lookups use
        /// the same key form.
        /// </summary>
        public void RemoveMedia(ChanIdValueRecord<MediaStoragePack[]> val) =>
            GetDbFor(val.Id.ToString())?.RemoveMedia(val.Value);

        /// <summary>
        /// Parses the string into a channel id; yields null when the id has no entry or the entry's
        /// ChannelDB was never created.
        /// </summary>
        private IChannelDb GetDbFor(string id) => _dataBases.TryGetValue(Id<ICoreChannelConfigModel>.NewId(id))?.DB;

        protected override void Dispose(bool disposing)
        {
            if (!disposing)
            {
                return;
            }

            // Disposes every open DbConstructor, logging any disposal error.
            _dataBases.Dispose(e => e.Log());
        }
    }

    /// <summary>
    /// Builds one ChannelDB and owns everything it depends on: the analytics subscription, its
    /// scheduler and the database itself, all released together by Dispose.
    /// </summary>
    class DbConstructor : IDisposable
    {
        private readonly CompositeTrack _disposables;
        private readonly IScheduler _commonSyncCtx;
        private readonly string _dataBaseName;
        private readonly string _chanId;
        private readonly string _dbPath;
        private readonly IObservable<StorageEventModel[]> _obsEvents;
        private readonly IObservable<AnalyticsModel> _obsAnalyticsModel;

        private ChannelDB _db;

        public IChannelDb DB => _db;

        public DbConstructor(
            IScheduler commonSyncCtx, string dataBaseName, string chanId, string dbPath, 
            IObservable<StorageEventModel[]> obsEvents, IVideoChannel chan)
        {
            _disposables = new CompositeTrack();
            _commonSyncCtx = commonSyncCtx;
            _dataBaseName = dataBaseName;
            _chanId = chanId;
            _dbPath = dbPath;
            _obsEvents = obsEvents;

            // A replay buffer of one keeps the latest analytics model, so the database receives
            // the current model even if it subscribes after it was produced.
            var analytics = new ReplaySubject<AnalyticsModel>(1);
            // The current model is taken once, then later changes follow; the subscription lives
            // in _disposables.
            chan.ReturnAnalyticsModel()
                .Take(1)
                .Merge(chan.ObserveAnalyticsModel)
                .Subscribe(analytics.OnNext, e => e.Log(), _disposables);
            _obsAnalyticsModel = analytics;

            CreateDb();
        }

        public void CreateDb()
        {
            // Each database gets its own event-loop thread, disposed along with the constructor.
            var sync = _disposables.AddNew(new EventLoopScheduler());
            var sw = new System.Diagnostics.Stopwatch();
            sw.Start();
            try
            {
                // If ChannelDB creation throws, the error is logged and DB stays null, so the
                // manager's lookups find no database for this channel.
                _db = _disposables.AddNew(new ChannelDB(sync, _dataBaseName, _chanId, _dbPath, _obsEvents, _obsAnalyticsModel));
            }
            catch (Exception e)
            {
                e.Log();
            }
            sw.Stop();
            $"{Environment.NewLine}CREATE DB ms = {sw.ElapsedMilliseconds}".LogDebug1();
        }

        public void Dispose() => _disposables.Dispose();
    }

	/// <summary>
	/// Ping record stored by HostConnectionDb; PTime holds the value of GetPosix and is indexed.
	/// </summary>
	class Pings
	{
		public const string TableName = "Pings";

        public static string IndexName => nameof(PTime);

		public int PTime { get; set; }
	}

    /// <summary>
    /// Event record; the *Name properties give field names as strings for index and query
    /// expressions.
    /// </summary>
    class Events
    {
        public const string TableName = "Events";

        public static string IndexName => nameof(EventsId);

        public static string EventTimeName => nameof(EventTime);

        public static string OriginName => nameof(Origin);

        public static string SubOriginName => nameof(SubOrigin);

        [BsonId]
        public int EventsId { get; set; }
        public EventTypeModels EventType { get; set; }

        public OriginsModels Origin { get; set; }

        public OriginsSubModels SubOrigin { get; set; }

        public GenderModels Gender { get; set; }

        public int Age { get; set; }

        public double Speed { get; set; }

        /// <summary>
        /// LiteDB stores only the referenced document's id here; the full Rules, Recordings or
        /// Snapshots row is loaded only when the query includes the reference.
        /// </summary>
        [BsonRef(Rules.TableName)]
        public Rules Rule { get; set; }

        public int ObjectId { get; set; }

        public double[] ObjectFrame { get; set; }

        public DateTime EventTime { get; set; }

        [BsonRef(Recordings.TableName)]
        public Recordings Recording { get; set; }

        [BsonRef(Snapshots.TableName)]
        public Snapshots Snapshot { get; set; }

        public Events(
            EventTypeModels evntType,
            OriginsModels origin,
            OriginsSubModels subOrigin,
            GenderModels gender,
            int age,
            double speed,
            Rules rule,
            int objectId,
            double[] objectFrame,
            DateTime eventTime,
            Recordings recording,
            Snapshots snapshot)
        {
            EventType = evntType;
            Origin = origin;
            SubOrigin = subOrigin;
            Gender = gender;
            Age = age;
            Speed = speed;
            Rule = rule;
            ObjectId = objectId;
            ObjectFrame = objectFrame;
            EventType = evntType;
            Recording = recording;
            Snapshot = snapshot;
            EventTime = eventTime;
        }

        public Events()
        {
        }
    }

    class Recordings
    {
        public const string TableName = "Recordings";
        public const string RecordingTimeName = "RecordingTime";
        public const string IdName = "RecordingsId";
        public const string TimeName = "RecordingTime";

        [BsonId]
        public int RecordingsId { get; set; }

        public DateTime RecordingTime { get; set; }

        public string FileName { get; set; }
    }

    class Snapshots
    {
        public const string TableName = "Snapshots";
        public const string IdName = "SnapshotsId";
        public const string TimeName = "SnapshotTime";

        [BsonId]
        public int SnapshotsId { get; set; }

        public DateTime SnapshotTime { get; set; }

        public string FileName { get; set; }
    }

    class Rules
    {
        public const string TableName = "Rules";

        public static string UidName => nameof(Uid);

        public static string RuleRemoveTimeName => nameof(RuleRemoveTime);

        [BsonId]
        public int RulesId { get; set; }

        public RuleTypesModels RuleType { get; set; }

        public DateTime? RuleCreateTime { get; set; }

        public DateTime? RuleRemoveTime { get; set; }

        public Guid Uid { get; set; }

        public string Name { get; set; }
        public string Content { get; set; }

        /// <summary>
        /// Copies every field except RulesId and Uid, so the stored row keeps its identity.
        /// </summary>
        internal void Update(Rules rule)
        {
            RuleType = rule.RuleType;
            RuleCreateTime = rule.RuleCreateTime;
            RuleRemoveTime = rule.RuleRemoveTime;
            Name = rule.Name;
            Content = rule.Content;
        }
    }
}
