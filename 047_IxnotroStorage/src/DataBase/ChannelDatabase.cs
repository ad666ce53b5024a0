/*
 * Stores one channel's analytics events, the snapshot and recording rows they point to, and rule
 * definitions in a SQL Server Compact file, and reads them back as models. The constructor wires
 * up three observables. The first database path prepares the file, builds the connection string,
 * runs the schema upgrade and then raises the init signal. Event batches and analytics updates
 * wait for that signal before they write. Writes and deletions are queued on SyncCtx and tracked
 * in _disposables, while reads run on the caller's thread with their own connection and turn most
 * failures into logged, empty results.
 */
namespace Ixnotro.Storage.DataBase
{
    using Ixnotro.Common.Models;
    using Ixnotro.Common.Types;
    using Ixnotro.Communication.Common.Types;
    using Ixnotro.Storage.Interfaces.Types;
    using Loggers;
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Data.SqlServerCe;
    using System.IO;
    using System.Linq;
    using System.Reactive;
    using System.Reactive.Concurrency;
    using System.Reactive.Linq;
    using System.Reactive.Subjects;
    using UtilsCommon;
    using UtilsDisposables;

    internal sealed class ChannelDatabase : IChannelDb
    {
        /// <summary>
        /// Holds the constructor's subscriptions and every write or delete scheduled on SyncCtx, so
        /// Dispose ends them all together.
        /// </summary>
        private readonly CompositeTrack _disposables = new CompositeTrack();
        private const string TableEvents = "Events";
        private const string TableRecordings = "Recordings";
        private const string TableSnapshots = "Snapshots";
        private const string TableRules = "Rules";
        /// <summary>
        /// StoreRule writes these values into Rules.module_id, and GetStoredRules casts the same
        /// column back to RuleTypesModels.
        /// </summary>
        private const int Tripware = 0;
        private const int Zone = 1;
        /// <summary>
        /// Stays empty until the first path arrives; it then holds the path combined with the
        /// channel id, which is the folder RemoveDb deletes.
        /// </summary>
        private string _dbPath = "";
        private string _dbName = "";
        /// <summary>
        /// Null until the path pipeline builds it. The event and analytics pipelines are gated on
        /// the init signal, so their writes never see it unset, but the public read methods do not
        /// wait for it.
        /// </summary>
        private string _connectionStr;

        /// <summary>
        /// Id of the last recording row inserted by StoreEvents, kept across batches so that an id
        /// repeated by consecutive events is inserted only once; it starts at 0.
        /// </summary>
        private int _lastRecordIndex;
        private int _lastSnapshotIndex;

        public IScheduler SyncCtx { get; }

        internal ChannelDatabase(
            IScheduler ctx,
            string dbName,
            string channelId,
            IObservable<string> observeDbPath,
            IObservable<StorageEventModel[]> obsEvents,
            IObservable<AnalyticsModel> observeAnalytics)
        {
            // Replays the last init signal so that a subscriber joining after the database is
            // ready still sees it. Events and analytics are held back until the first signal
            // arrives.
            ISubject<Unit> subjInited = new ReplaySubject<Unit>(1);

            SyncCtx = ctx;
            observeDbPath
                .ObserveOnSafe(SyncCtx)
                .DoOnce(it =>
                {
                    // Each channel gets its own subfolder under the observed base path.
                    var path = Path.Combine(it, channelId);

                    PrepareDb(path, dbName);
                    // These fields are assigned only after PrepareDb returns, and the next step
                    // reads them to build the connection string, so this order has to stay.
                    _dbPath = path;
                    _dbName = dbName;
                },
                    e => e.Log())
                .DoSafe(_ =>
                {
                    // Single quotes in the folder are doubled because the Data Source value is
                    // itself quoted with single quotes; the file name is appended as given.
                    _connectionStr = "Persist Security Info=False;Data Source='" + _dbPath.Replace("'", "''") + "\\" + _dbName + "';Max Database Size=4091; Max Buffer Size = 1024";
                    // The schema upgrade runs before the init signal is raised, so no event
                    // insert, which names the sub_origin column, can run ahead of it.
                    Update();

                    subjInited.OnNext(Unit.Default);
                },
                    e => Logger.Log(e))
                .Subscribe(_ => { }, 
                    e => Logger.Log(e),
                    _disposables);

            // Delay holds each batch until the replayed init signal is available. Once
            // initialisation is done, Take(1) receives the replayed value at once, so later
            // batches pass without waiting.
            obsEvents
                .ObserveOnSafe(SyncCtx)
                .Delay(_ => subjInited.Take(1))
                .Subscribe
                (StoreEvents, e => e.Log());

            // CombineLatest emits only after both an analytics model and the init signal have
            // arrived. Each later model, and each later init signal, re-emits the latest model.
            observeAnalytics
                .CombineLatest(subjInited, (o,_) => o)
                .ObserveOnSafe(SyncCtx)
                .Subscribe(i =>
                {
                    using (var conn = new SqlCeConnection(_connectionStr))
                    {
                        conn.Open();

                        // The rules in the update are inserted or renamed first, and the whole
                        // Rules table is read afterwards, so the diff compares every stored rule
                        // against the ids just written.
                        StoreRule(conn, i);

                        var storedRules = GetStoredRules();
                        // Tripwire ids and region ids together form the set of rules that remain
                        // current.
                        var updatedIds = i.Tripwares.Select(r => r.Guid).Concat(i.RuleRegions.Select(r => r.Guid)).ToArray();
                        // The join keys stored rules by Id and the new ids by themselves. Every
                        // rule in its ToRemove set gets time_remove stamped, and its row stays
                        // until RemoveOlder deletes it.
                        var diff = EnumerableEx.UpdateJoin(storedRules, updatedIds, t => t.Id, t => t);

                        diff.ToRemove
                            .ForEach(r => SetRemoved(conn, r.Id), e => e.Log());
                    }
                }, e => e.Log(), _disposables);
        }

        /// <summary>
        /// Creates the channel folder. When the database file is missing, it copies a file with the
        /// same name from the application base directory as the starting database. A failed copy is
        /// only logged, so later connections to the missing file fail inside their own handlers.
        /// </summary>
        private void PrepareDb(string path, string name)
        {
            var dbName = Path.Combine(path, name);
            Directory.CreateDirectory(path);

            (Environment.NewLine + "DATABASE     " + dbName + Environment.NewLine).Log();

            try
            {
                // An existing file is never overwritten, so stored data survives a restart.
                if (!File.Exists(dbName))
                {
                    var baseDir = System.AppDomain.CurrentDomain.BaseDirectory;
                    var file = Path.Combine(baseDir, name);
                    string.Concat("File. copy from: ", file, "    to:", dbName).Log();
                    File.Copy(file, dbName);
                }
            }
            catch (Exception e)
            {
                e.Log();
            }
        }

        /// <summary>
        /// Adds the sub_origin column to Events for databases that were created without it. When
        /// the statement fails, for example because the column already exists, the exception is
        /// ignored, so this can run on every start.
        /// </summary>
        private void Update()
        {
            var add_suborigin_colum = @"ALTER TABLE Events ADD COLUMN sub_origin INTEGER";
            try
            {
                using (var conn = new SqlCeConnection(_connectionStr))
                {
                    conn.Open();

                    "Updating DB".Log();
                    using (var command = new SqlCeCommand(add_suborigin_colum, conn))
                    {
                        command.ExecuteNonQuery();
                    }
                }
            }
            catch (Exception )
            {
                
            }
        }

        /// <summary>
        /// Deletes the whole channel folder, database file included. DoSafe makes an IO failure a
        /// log entry instead of an exception.
        /// </summary>
        public void RemoveDb()
        {
            Console.WriteLine("REMOVING DATABASE FOLDER " + _dbPath);

            this.DoSafe(() => new DirectoryInfo(_dbPath).DeleteAll(), e => e.Log());

            Console.WriteLine("REMOVING DATABASE DONE");
        }

        /// <summary>
        /// Opens a connection just for one action, then closes it; any exception from opening or
        /// from the action is logged and not rethrown.
        /// </summary>
        private void Put<T>(string connStr, T model, Action<SqlCeConnection, T> act)
        {
            try
            {
                using (var conn = new SqlCeConnection(connStr))
                {
                    conn.Open();
                    act(conn, model);
                }
            }
            catch (Exception ex)
            {
                ex.Log();
            }
        }

        /// <summary>
        /// Looks up one Snapshots row by id through GetMediaData.
        /// </summary>
        public MediaStoragePack GetSnapshotData(int index, DateTime time)
        {
            return GetMediaData(MimeType.Snapshot, index, TableSnapshots);
        }

        /// <summary>
        /// Reads every rule row, including rows already stamped with time_remove. A guid column
        /// that does not parse becomes Guid.Empty, and any failure gives an empty array.
        /// </summary>
        public RuleModel[] GetStoredRules()
        {
            try
            {
                string sqlExpression = "SELECT * FROM Rules";
                using (var conn = new SqlCeConnection(_connectionStr))
                using (var command = new SqlCeCommand(sqlExpression, conn))
                {
                    // Fill opens the closed connection itself and closes it again, so no explicit
                    // Open is needed here.
                    var adapter = new SqlCeDataAdapter(command);
                    var set = new DataSet();
                    adapter.Fill(set);

                    var table = set.Tables.Count > 0 ? set.Tables[0] : null;
                    if (table != null)
                    {
                        return table.Rows.OfType<DataRow>()
                            .Select(it => new RuleModel
                                            {
                                                Id = Guid.TryParse((string)it["guid"], out var guid) ? guid : Guid.Empty,
                                                Name = (string)it["name"],
                                                RuleType = (RuleTypesModels) (int) it["module_id"],
                                            })
                            .ToArray();
                    }
                }
            }
            catch (Exception ex)
            {
                ex.Log();
            }

            return new RuleModel[0];
        }

        /// <summary>
        /// Loads events, optionally filtered by time range, origin and rule and event type, and
        /// joins each one with its rule, recording and snapshot. A null filter reads the whole
        /// table with no parameters. Any exception, or a result with no table, ends in the logged
        /// empty array at the bottom.
        /// </summary>
        public StorageEventModel[] GetEvents(StatisticsFiltersModel filter)
        {
            try
            {
                string sqlExpression = "SELECT * FROM Events";
                if (filter != null)
                {
                    // SourceData whose entries all have null or empty type arrays, or that has no
                    // entries at all (All is true on an empty sequence), selects nothing, so the
                    // query is skipped. For example, {G: []} returns an empty array at once.
                    if (filter.SourceData != null && filter.SourceData.All(kv => (kv.Value?.Length ?? 0) == 0))
                        return new StorageEventModel[0];

                    // The WHERE clause names @startTime and @endTime, which are bound below from
                    // filter.From and filter.To.
                    sqlExpression = "SELECT * FROM Events" + ConstructSqlFilter(filter.SourceData, filter.Origins.Cast<int>().ToArray());
                }

                using (var conn = new SqlCeConnection(_connectionStr))
                {
                    // Rules are read over a separate connection and indexed by Id so that each
                    // event's rule_guid can be resolved.
                    var rules = GetStoredRules();
                    var ruleMap = rules.ToDictionary(i => i.Id, i => i);

                    using (var command = new SqlCeCommand(sqlExpression, conn))
                    {
                        if (filter != null)
                        {
                            command.Parameters.AddWithValue("@startTime", filter.From);
                            command.Parameters.AddWithValue("@endTime", filter.To);
                        }

                        var adapter = new SqlCeDataAdapter(command);
                        var set = new DataSet();
                        adapter.Fill(set);

                        var table = set.Tables.Count > 0 ? set.Tables[0] : null;
                        // A NULL origin becomes 0, and a NULL sub_origin becomes InitialSubOrigin,
                        // which covers rows written before Update added the column.
                        var evts = table?.Rows
                            .OfType<DataRow>()
                            .Select(it => new
                                {
                                    rule = Guid.TryParse((string)it["rule_guid"], out var ruleGuid) ? ruleGuid : Guid.Empty,
                                    evType = (EventTypeModels)(int)it["type"],
                                    origin = (OriginsModels)(it.IsNull("origin") ? 0 : (int) it["origin"]),
                                    subOrigin = (OriginsSubModels)(it.IsNull("sub_origin") ? (int) OriginsSubModels.InitialSubOrigin : (int) it["sub_origin"]),
                                    evId = (int)it["id"],
                                    time = (DateTime)it["time"],
                                    objectId = (int)it["object_id"],
                                    snapId = (int)it["snapshot_id"],
                                    recId = (int)it["recording_id"],
                                },
                                e => e.Log()
                            )
                            .ToArray();

                        if (evts != null)
                        {
                            // A recording id of 0 means the event had none, so such ids are
                            // skipped. With no ids left, GetMediasData returns an empty array
                            // without querying.
                            var recIds = evts.Where(i => i.recId != 0).Select(i => i.recId).ToArray();
                            // Distinct by Index comes before ToDictionary because ToDictionary
                            // throws on a duplicate key.
                            var recInfoMap = GetMediasData(conn, MimeType.Recording, recIds, TableRecordings)
                                .Distinct(i => i.Index, e => e.Log())
                                .ToDictionary(i => i.Index, i => i);

                            var snapIds = evts.Where(i => i.snapId != 0).Select(i => i.snapId).ToArray();
                            var snapInfoMap = GetMediasData(conn, MimeType.Snapshot, snapIds, TableSnapshots)
                                .Distinct(i => i.Index, e => e.Log())
                                .ToDictionary(i => i.Index, i => i);


                            // ObjectFrame is not stored in the table, so it is always null in the
                            // result.
                            return evts.Select(it => new StorageEventModel
                            {
                                EventType = it.evType,
                                Rule = ruleMap.Get(it.rule),
                                Recording = recInfoMap.Get(it.recId).Convert(),
                                Origin = it.origin,
                                SubOrigin = it.subOrigin,
                                EventTime = it.time,
                                Snapshot = snapInfoMap.Get(it.snapId).Convert(),
                                ObjectFrame = null,
                                ObjectNumber = it.objectId,
                            })
                            .ToArray();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ex.Log();
            }

            "Some ERROR. return empty events list".Log();

            // Reached only after an exception or when the adapter filled no table; a successful
            // read returns from inside the using blocks.
            return new StorageEventModel[0];
        }

        public ZoneHistogram[] GetZoneHistograms(DateTime startTime, DateTime endTime, Guid[] rules)
        {
            return new ZoneHistogram[0];
        }

        public void RemoveOlder(DateTime time)
        {
            // DateTime.MinValue works as "no cutoff": no row could be older than it, so nothing is
            // scheduled.
            if (time == DateTime.MinValue)
                return;

            // Deletion runs later on SyncCtx, in order with the queued event writes, and this
            // method returns before any row is removed.
            SchedulerEx.Schedule(SyncCtx,
                () =>
                {
                    try
                    {
                        using (var conn = new SqlCeConnection(_connectionStr))
                        {
                            conn.Open();
                            using (var command = new SqlCeCommand($@"DELETE FROM Events WHERE time < @time", conn))
                            {
                                command.Parameters.AddWithValue("@time", time);
                                command.ExecuteNonQuery();
                            }

                            // Rules whose time_remove is NULL, which are rules still current, fail
                            // the comparison and are kept. Only rules retired by SetRemoved before
                            // the cutoff are deleted.
                            using (var command = new SqlCeCommand($@"DELETE FROM Rules WHERE time_remove < @time", conn))
                            {
                                command.Parameters.AddWithValue("@time", time);
                                command.ExecuteNonQuery();
                            }

                            // Media rows are deleted by their own time, whether or not a remaining
                            // event still refers to them.
                            using (var command = new SqlCeCommand($@"DELETE FROM Recordings WHERE time < @time", conn))
                            {
                                command.Parameters.AddWithValue("@time", time);
                                command.ExecuteNonQuery();
                            }

                            using (var command = new SqlCeCommand($@"DELETE FROM Snapshots WHERE time < @time", conn))
                            {
                                command.Parameters.AddWithValue("@time", time);
                                command.ExecuteNonQuery();
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        ex.Log();
                    }
                },
                e => e.Log(), _disposables);
        }

        /// <summary>
        /// Queues the deletion of the given media rows on SyncCtx; a null array deletes nothing.
        /// </summary>
        public void RemoveMedia(MediaStoragePack[] val)
        {
            SchedulerEx.Schedule(SyncCtx,
                () =>
                {
                    try
                    {
                        using (var conn = new SqlCeConnection(_connectionStr))
                        {
                            conn.Open();
                            // Snapshot packs are deleted from Snapshots and every other type from
                            // Recordings. A failure on one pack goes to the error callback, and
                            // the remaining packs are still processed.
                            val?.ForEach<MediaStoragePack>(m => RemoveMedia(conn, m, m.MType == MimeType.Snapshot ? TableSnapshots : TableRecordings), e => e.Log());
                        }
                    }
                    catch (Exception ex)
                    {
                        ex.Log();
                    }
                },
                e => e.Log(), _disposables);
        }

        /// <summary>
        /// Returns recordings whose time lies in the range, both ends included, converted to
        /// models. No table or an exception gives an empty array.
        /// </summary>
        public MediaStoragePackModel[] GetRecordings(DateTime from, DateTime to)
        {
            try
            {
                string sqlExpression = string.Format(
                    "SELECT * FROM {0} WHERE time >= @from AND time <= @to",
                    TableRecordings);
                sqlExpression.Log();

                using (var conn = new SqlCeConnection(_connectionStr))
                using (var command = new SqlCeCommand(sqlExpression, conn))
                {
                    command.Parameters.AddWithValue("@from", from);
                    command.Parameters.AddWithValue("@to", to);

                    var adapter = new SqlCeDataAdapter(command);
                    var set = new DataSet();
                    adapter.Fill(set);

                    var table = set.Tables.Count > 0 ? set.Tables[0] : null;
                    return table?.Rows.OfType<DataRow>()
                        .Select(
                            snapInfo => MediaStoragePack.MediaStoragePackCreate(MimeType.Recording, (int) snapInfo["id"],
                                (string) snapInfo["file_name"], (DateTime) snapInfo["time"]).Convert(),
                            e => e.Log())
                        .ToArray() ?? new MediaStoragePackModel[0];
                }
            }
            catch (Exception ex)
            {
                ex.Log();
            }

            return new MediaStoragePackModel[0];
        }

        /// <summary>
        /// Loads the single row with the given id from the named table. When no row matches or the
        /// query fails, it returns a pack with a null file name and a DateTime.MinValue time, so
        /// callers have to test those fields instead of null.
        /// </summary>
        private MediaStoragePack GetMediaData(MimeType mtype, int index, string table)
        {
            try
            {
                string sqlExpression = $@"SELECT * FROM {table} WHERE id = @id";

                using (var conn = new SqlCeConnection(_connectionStr))
                using (var command = new SqlCeCommand(sqlExpression, conn))
                {
                    command.Parameters.AddWithValue("@id", index);
                    var adapter = new SqlCeDataAdapter(command);
                    var set = new DataSet();
                    adapter.Fill(set);

                    var table1 = set.Tables.Count > 0 ? set.Tables[0] : null;
                    var row = table1?.Rows.OfType<DataRow>().FirstOrDefault();

                    if (row != null)
                    {
                        return MediaStoragePack.MediaStoragePackCreate(mtype, index, (string) row["file_name"],
                            (DateTime) row["time"]);
                    }
                }
            }
            catch (Exception ex)
            {
                ex.Log();
            }

            return MediaStoragePack.MediaStoragePackCreate(MimeType.Snapshot, index, null, DateTime.MinValue);
        }

        /// <summary>
        /// Reads every row of the table in one query over the caller's open connection. Callers
        /// then look rows up by id in a dictionary, and an empty id list skips the query entirely.
        /// </summary>
        private MediaStoragePack[] GetMediasData(SqlCeConnection conn, MimeType mtype, int[] indexes, string table)
        {
            if (indexes.Length == 0)
                return new MediaStoragePack[0];

            try
            {
                string sqlExpression = $@"SELECT * FROM {table}";

                using (var command = new SqlCeCommand(sqlExpression, conn))
                {
                    var adapter = new SqlCeDataAdapter(command);
                    var set = new DataSet();
                    adapter.Fill(set);

                    var table1 = set.Tables.Count > 0 ? set.Tables[0] : null;
                    return table1?.Rows.OfType<DataRow>()
                        .Select(it => MediaStoragePack.MediaStoragePackCreate(mtype, (int) it["id"],
                            (string) it["file_name"], (DateTime) it["time"]),
                            e => e.Log())
                        .ToArray() ?? new MediaStoragePack[0];
                }
            }
            catch (Exception ex)
            {
                ex.Log();
            }

            return new MediaStoragePack[0];
        }

        /// <summary>
        /// Has no handler of its own, so an exception reaches the caller's ForEach error callback.
        /// </summary>
        private void RemoveMedia(SqlCeConnection conn, MediaStoragePack media, string table)
        {
            using (var command = new SqlCeCommand($@"DELETE FROM {table} WHERE id = @id", conn))
            {
                command.Parameters.AddWithValue("@id", media.Index);
                command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Queues a batch insert on SyncCtx that writes all events over one connection. Each
        /// event's media rows are inserted before the event row that refers to them.
        /// </summary>
        private void StoreEvents(StorageEventModel[] models)
        {
            SchedulerEx.Schedule(SyncCtx,
                () =>
                {
                    try
                    {
                        using (var conn = new SqlCeConnection(_connectionStr))
                        {
                            conn.Open();

                            models.ForEach<StorageEventModel>(e =>
                            {
                                // The returned index replaces the field, so consecutive events
                                // that share a snapshot insert it once: ids 7, 7, 8 insert 7 and
                                // then 8.
                                if (e.Snapshot != null) _lastSnapshotIndex = StoreMedia(conn, TableSnapshots, e.Snapshot, _lastSnapshotIndex);
                                if (e.Recording != null) _lastRecordIndex = StoreMedia(conn, TableRecordings, e.Recording, _lastRecordIndex);

                                using (var command = new SqlCeCommand("INSERT INTO Events (type, origin, time, object_id, rule_guid, snapshot_id, recording_id, sub_origin) " +
                                                                       "VALUES (@type, @origin, @time, @object_id, @rule_guid, @snapshot_id, @recording_id, @sub_origin)", conn))
                                {
                                    // A missing rule is stored as "-1", the same text
                                    // ConstructRuleCondition uses for Guid.Empty. On reading, "-1"
                                    // fails Guid parsing and comes back as Guid.Empty.
                                    var ruleGuid = e.Rule?.Id.ToString() ?? "-1";

                                    command.Parameters.AddWithValue("@type", e.EventType);
                                    command.Parameters.AddWithValue("@origin", (int)e.Origin);
                                    command.Parameters.AddWithValue("@sub_origin", (int)e.SubOrigin);
                                    command.Parameters.AddWithValue("@time", e.EventTime);
                                    command.Parameters.AddWithValue("@object_id", e.ObjectNumber);

                                    command.Parameters.AddWithValue("@rule_guid", ruleGuid);
                                    // 0 marks an event without a snapshot, and GetEvents skips 0
                                    // when it collects media ids.
                                    command.Parameters.AddWithValue("@snapshot_id", e.Snapshot?.Index ?? 0);
                                    command.Parameters.AddWithValue("@recording_id", e.Recording?.Index ?? 0);

                                    command.ExecuteNonQuery();
                                }
                            }, err => err.Log());
                        }
                    }
                    catch (Exception ex)
                    {
                        ex.Log();
                    }
                },
                e => e.Log(), _disposables);
        }

        /// <summary>
        /// Inserts one media row unless its id equals lastIndex, and returns the index to remember.
        /// With lastIndex 7, index 7 returns 7 without an insert, and index 8 is inserted and
        /// returns 8. A failed insert is logged and returns 7, so the same media is tried again on
        /// the next event.
        /// </summary>
        private int StoreMedia(SqlCeConnection conn, string table, MediaStoragePackModel media, int lastIndex)
        {
            if (media != null)
            {
                if (media.Index == lastIndex)
                    return lastIndex;

                try
                {
                    using (var command = new SqlCeCommand($"INSERT INTO {table} (id, time, file_name) " +
                                                          $"VALUES (@id, @time, @file_name)", conn))
                    {
                        command.Parameters.AddWithValue("@id", media.Index);
                        command.Parameters.AddWithValue("@time", media.Time);
                        command.Parameters.AddWithValue("@file_name", media.FileName);

                        command.ExecuteNonQuery();
                        return media.Index;
                    }
                }
                catch (Exception ex)
                {
                    ex.Log($"Insert into {table} media: i={media.Index} t={media.Time} f={media.FileName}");
                }
            }

            return lastIndex;
        }

        /// <summary>
        /// Marks a rule as retired with the current UTC time; RemoveOlder deletes the row once that
        /// time falls before its cutoff.
        /// </summary>
        private void SetRemoved(SqlCeConnection conn, Guid id)
        {
            try
            {
                using (var command =
                    new SqlCeCommand(
                        "update Rules " +
                        "set time_remove = @time_remove " +
                        "where guid = @guid", conn))
                {
                    command.Parameters.AddWithValue("@guid", id.ToString());
                    command.Parameters.AddWithValue("@time_remove", DateTime.UtcNow);

                    command.ExecuteNonQuery();
                }
            }
            catch (Exception ex)
            {
                ex.Log();
            }
        }

        /// <summary>
        /// Upserts a rule keyed by guid: it counts the matching rows, then inserts a new row or
        /// updates the existing one. An update changes only name and content and keeps module_id
        /// and time_create.
        /// </summary>
        private void SetRule(SqlCeConnection conn, int module, Guid id, string name, string data)
        {
            try
            {
                var swCount = $"select count(*) from Rules where guid = '{id}'";
                var swInsert =
                    "insert into Rules (module_id, time_create, guid, name, content) " +
                    "values (@module_id, @time_create, @guid, @name, @content)";

                var swUpdate = $"update Rules " +
                               $"set name = @name, " +
                               $"content = @content " +
                               $"where guid = @guid";

                int count;
                using (var cmdCount = new SqlCeCommand(swCount, conn))
                    count = (int)cmdCount.ExecuteScalar();

                if (count == 0)
                {
                    using (var cmdInsert = new SqlCeCommand(swInsert, conn))
                    {
                        cmdInsert.Parameters.AddWithValue("@module_id", module);
                        // time_create is set only here, on first insert, in UTC.
                        cmdInsert.Parameters.AddWithValue("@time_create", DateTime.UtcNow);
                        cmdInsert.Parameters.AddWithValue("@guid", id.ToString());
                        cmdInsert.Parameters.AddWithValue("@name", name);
                        cmdInsert.Parameters.AddWithValue("@content", data);

                        cmdInsert.ExecuteNonQuery();
                    }
                }
                else
                {
                    using (var cmdUpdate = new SqlCeCommand(swUpdate, conn))
                    {
                        cmdUpdate.Parameters.AddWithValue("@guid", id.ToString());
                        cmdUpdate.Parameters.AddWithValue("@name", name);
                        cmdUpdate.Parameters.AddWithValue("@content", data);

                        cmdUpdate.ExecuteNonQuery();
                    }
                }
            }
            catch (Exception ex)
            {
                ex.Log();
            }
        }

        /// <summary>
        /// Writes tripwires with module Tripware and regions with module Zone, each with its JSON
        /// serialisation as content. A failure on one rule is logged and the rest still run, and
        /// the outer catch covers errors such as a missing list.
        /// </summary>
        private void StoreRule(SqlCeConnection conn, AnalyticsModel mod)
        {
            try
            {
                mod.Tripwares.ForEach(i => SetRule(conn, Tripware, i.Guid, i.Name, i.SerializeJson()), e => e.Log());
                mod.RuleRegions.ForEach(i => SetRule(conn, Zone, i.Guid, i.Name, i.SerializeJson()), e => e.Log());
            }
            catch (Exception ex)
            {
                ex.Log();
            }
        }

        private string ConstructSqlFilter(Dictionary<Guid, int[]> sources, int[] origins)
        {
            // Null sources add no rule condition, so events from all rules pass.
            var ruleCondition = sources != null ? ConstructRuleCondition(sources) : "";
            var originsFilter = ConstructGenericFilter(origins, "origin");
            
            var sql = $" WHERE time >= @startTime AND time <= @endTime" +
                      $"{originsFilter}" +
                      $"{ruleCondition}";

            return sql;
        }

        /// <summary>
        /// ORs together one clause per rule that has event types, and drops rules with null or
        /// empty arrays. {G: [2, 5]} gives " AND( (rule_guid = 'G' AND ((type = '2') OR (type =
        /// '5'))) )". With nothing left, it returns "" and adds no restriction.
        /// </summary>
        private string ConstructRuleCondition(Dictionary<Guid, int[]> dSources)
        {
            var sources = dSources.Where(it => it.Value != null && it.Value.Length != 0).ToList();
            Func<int[], string> events = evTypes => $@"({string.Join(" OR ", evTypes.Select(e => $"(type = '{e}')"))})";
            // Guid.Empty maps to "-1" so that a filter on the empty guid matches events that
            // StoreEvents saved without a rule.
            Func<Guid, string> guidToString = guid => guid == Guid.Empty ? "-1" : guid.ToString();

            var ruleAndEventsCondition = string.Join
                ( " OR "
                , sources.Select(it => $"(rule_guid = '{guidToString(it.Key)}' AND {events(it.Value)})"));

            if (!string.IsNullOrWhiteSpace(ruleAndEventsCondition))
                return $" AND( {ruleAndEventsCondition} )";
            else
                return "";
        }

        /// <summary>
        /// Joins "property = 'value'" terms with OR inside one AND group. Values [1, 3] for origin
        /// give " AND (origin = '1' OR origin = '3')", and an empty array gives "", so no value
        /// filter is applied.
        /// </summary>
        private string ConstructGenericFilter<T>(T[] values, string property)
        {
            string condition = string.Join(" OR ", values.Select(it => string.Format("{0} = '{1}'", property, it)));
            condition = string.IsNullOrWhiteSpace(condition) ? "" : " AND (" + condition + ")";
            return condition;
        }

        /// <summary>
        /// Ends the constructor's subscriptions and any scheduled work still tracked in
        /// _disposables; errors raised while disposing are logged.
        /// </summary>
        public void Dispose()
        {
            _disposables.Dispose(e => e.Log());
        }
    }
}
