/*
 * Stores one channel's events, snapshots, recordings and analytics rules in a LiteDB database
 * under dbPath/channelId, and reads them back by time range. Event batches and analytics models
 * arrive on two observables handled on the scheduler _ctx, and go to StoreEvents and StoreRule.
 * StoreData writes a full pack in the order recordings, snapshots, rules, events. Events hold
 * references to Rules, Snapshots and Recordings documents, which GetEvents resolves with Include
 * and then replaces with packs from its range queries. Old data is dropped by RemoveOlder at an
 * age cutoff, or by FreeDbSpace when an insert fails with LiteDB error code 105.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Ixnotro.Common.Models;
using Ixnotro.Common.Types;
using Ixnotro.Storage.Interfaces.Types;
using UtilsCommon;
using UtilsDisposables;
using Loggers;
using System.IO;
using Query = LiteDB.Query;
using LiteException = LiteDB.LiteException;
using System.Reactive.Concurrency;
using System.Diagnostics;

namespace Ixnotro.Storage.DataBase
{
    public class ChannelDB : EntityDb, IChannelDb
    {
        /// <summary>
        /// Evaluates to 1200 × 1024 × 1024 = 1,258,291,200. The uint product stays below
        /// uint.MaxValue, so it converts to long with no overflow, and it is passed to the base
        /// CreateDatabase as the size limit.
        /// </summary>
        public const long LimitMaxSize = 1024u * 1024 * 1200;

        /// <summary>
        /// The scheduler that both store subscriptions observe on. InvokeSafe also runs callers'
        /// actions on it.
        /// </summary>
        private readonly IScheduler _ctx;
        /// <summary>
        /// Holds the two stream subscriptions. Dispose releases it before base.Dispose, so the
        /// streams stop delivering before the base cleanup runs.
        /// </summary>
        private readonly CompositeTrack _disposables = new CompositeTrack();

        public ChannelDB(IScheduler ctx, string dbName, string channelId, string dbPath,
                         IObservable<StorageEventModel[]> obsEvents,
                         IObservable<AnalyticsModel> observeAnalytics)
        {
            _ctx = ctx;
            // Each channel gets its own folder: dbPath "data" and channelId "cam1" give data\cam1
            // on Windows.
            var path = Path.Combine(dbPath, channelId);

            // Runs before the subscriptions below, so the first event batch or analytics model
            // already finds the collections and their indexes in place.
            CreateDatabase(path, dbName, LimitMaxSize);

            // Each event array is stored by StoreEvents on ctx. Stream errors are only logged, and
            // the subscription is tracked for Dispose.
            obsEvents.ObserveOnSafe(ctx).Subscribe(ev => { StoreEvents(ev); },
                                                   e => { e.Log(); }, _disposables);

            // Each analytics model is reconciled against the whole Rules collection by StoreRule.
            observeAnalytics.ObserveOnSafe(ctx).Subscribe(i =>
                                                          {
                                                              var col = GetDB().GetCollection<Rules>();
                                                              StoreRule(col, i);
                                                          }, e => { e.Log(); }, _disposables);
        }

        /// <summary>
        /// Adds secondary indexes after the base has opened the database. An index failure is
        /// logged and swallowed, so the database stays usable with slower queries.
        /// </summary>
        protected override void CreateDatabase(string path, string dbName, Int64 limitMaxSize)
        {
            base.CreateDatabase(path, dbName, limitMaxSize);

            // index for fast using
            try
            {
                var db = GetDB();
                // The event time index serves the Between query in GetEvents, the LT deletes in
                // RemoveOlder and FreeDbSpace, and the Min/Max in FreeDbSpace.
                db.GetCollection<Events>().EnsureIndex(Events.EventTimeName);
                // The Uid index serves the Query.EQ lookups in SetRule and SetRemoved.
                db.GetCollection<Rules>().EnsureIndex(Rules.UidName);

                var snapColl = db.GetCollection<Snapshots>();
                // These string names must match the Snapshots property names, because the Between
                // and LT queries below use the same literals.
                snapColl.EnsureIndex("SnapshotsId");
                snapColl.EnsureIndex("SnapshotTime");

                var recColl = db.GetCollection<Recordings>();
                // As with snapshots, "RecordingTime" must match the literal used by GetRecordings,
                // GetEvents, RemoveOlder and FreeDbSpace.
                recColl.EnsureIndex("RecordingsId");
                recColl.EnsureIndex("RecordingTime");
            }
            catch (Exception e)
            {
                e.Log();
            }
        }

        #region Store

        /// <summary>
        /// Media and rules are written before events. StoreEvents looks up snapshots and recordings
        /// by Index and builds its rule lookup from the Rules collection, so media already stored
        /// is found instead of inserted again, and events get their rule reference. Each store
        /// catches its own exceptions, so one failing step does not stop the later ones.
        /// </summary>
        internal void StoreData(StorageEventModel[] events, MediaStoragePackModel[] records,
                                MediaStoragePackModel[] snapshots, RuleModel[] rules)
        {
            LoggerEx.LogDebug1($"{Environment.NewLine}Store DATA");

            StoreRecordings(records);
            LoggerEx.LogDebug1(Environment.NewLine + "-rec");

            StoreSnapshots(snapshots);
            LoggerEx.LogDebug1(Environment.NewLine + "-snap");

            StoreRules(rules);
            LoggerEx.LogDebug1(Environment.NewLine + "-rules");

            StoreEvents(events);
            LoggerEx.LogDebug1(Environment.NewLine + "-evnts");
        }

        #region media

        #region analytics

        /// <summary>
        /// Marks stored rules whose Uid is absent from the model's tripwires, regions and
        /// speedwires as removed. It then upserts every rule in the model through SetRule. Each
        /// upsert keeps its RuleTypesModels kind and stores the item's JSON as Content.
        /// </summary>
        private void StoreRule(LiteDB.ILiteCollection<Rules> col, AnalyticsModel mod)
        {
            LoggerEx.LogDebug1($"{Environment.NewLine}Store rules");
            try
            {
                var old = col.FindAll()?.ToArray();
                // With an empty collection there is nothing to mark removed, so a first model only
                // inserts.
                if (old != null && old.Any())
                {
                    // The ids of all three kinds go into one sequence, so a stored rule survives
                    // if it appears as any kind.
                    var concreteIds = mod.TripWires.Select(t => t.Guid)
                                         .Concat(mod.RuleRegions.Select( t => t.Guid))
                                         .Concat(mod.SpeedWires.Select(t => t.Guid));
                    var g = old.UpdateJoin(concreteIds,
                                           i => i.Uid, i => i);

                    // Each removal runs under its own error callback, so a failure on one rule
                    // does not stop the rest or the upserts that follow.
                    g.ToRemove.ForEach(i => { SetRemoved(col, i.Uid); }, e => { e.Log(); });
                }
                // Tripwires, regions and speedwires each run their own ForEach, so an exception in
                // one item is logged and the rest are still stored.
                mod.TripWires.ForEach(i =>
                                      {
                                          SetRule(col, RuleTypesModels.Tripwire, i.Guid, i.Name, i.SerializeJson());
                                      }, e => { e.Log(); });
                mod.RuleRegions.ForEach(i =>
                                        {
                                            SetRule(col, RuleTypesModels.Zone, i.Guid, i.Name, i.SerializeJson());
                                        }, e => { e.Log(); });
                mod.SpeedWires.ForEach(i =>
                                       {
                                           SetRule(col, RuleTypesModels.Speedwire, i.Guid, i.Name, i.SerializeJson());
                                       }, e => { e.Log(); });
            }
            catch (Exception er) { er.Log(); }
        }

        #endregion

        /// <summary>
        /// Maps each pack to a Recordings document whose id field is the pack's Index, then inserts
        /// them all with a batch size equal to the array length. A null array throws inside the try
        /// and is only logged.
        /// </summary>
        private void StoreRecordings(MediaStoragePackModel[] records)
        {
            try
            {
                var conn = GetDB().GetCollection<Recordings>();
                var recs = records.Select(i => new Recordings
                                               {
                                                   FileName = i.FileName,
                                                   RecordingsId = i.Index,
                                                   RecordingTime = i.Time
                                               }, e => { e.Log(); });
                conn.InsertBulk(recs, records.Length);
            }
            catch (Exception e)
            {
                e.Log();
            }
        }

        /// <summary>
        /// Works like StoreRecordings for images: Index becomes SnapshotsId, and the whole array
        /// goes in as one batch.
        /// </summary>
        private void StoreSnapshots(MediaStoragePackModel[] snapshots)
        {
            try
            {
                var conn = GetDB().GetCollection<Snapshots>();
                var recs = snapshots.Select(i => new Snapshots
                                                 {
                                                     FileName = i.FileName,
                                                     SnapshotsId = i.Index,
                                                     SnapshotTime = i.Time
                                                 }, e => { e.Log(); });
                conn.InsertBulk(recs, snapshots.Length);
            }
            catch (Exception e)
            {
                e.Log();
            }
        }

        #endregion

        #region rules

        /// <summary>
        /// Inserts the rules as given, keeping their Created and Removed times. Unlike SetRule, it
        /// does no lookup by Uid first.
        /// </summary>
        private void StoreRules(RuleModel[] rules)
        {
            try
            {
                var conn = GetDB().GetCollection<Rules>();
                var recs = rules.Select(i => new Rules
                                             {
                                                 Name = i.Name,
                                                 Uid = i.Id,
                                                 RuleCreateTime = i.Created,
                                                 RuleRemoveTime = i.Removed,
                                                 RuleType = i.RuleType,
                                                 Content = i.SerializeJson()
                                             }, e => { e.Log(); });
                conn.InsertBulk(recs, rules.Length);
            }
            catch (Exception e)
            {
                e.Log();
            }
        }

        #endregion

        #region events

        /// <summary>
        /// Converts each incoming event into an Events document linked to its snapshot, recording
        /// and stored rule, then bulk-inserts them. Media is stored or found one item at a time
        /// through StoreSnapshot and StoreRecording. Rules are only looked up, never created here.
        /// </summary>
        private void StoreEvents(StorageEventModel[] events)
        {
            try
            {
                var db = GetDB();
                var snapColl = db.GetCollection<Snapshots>();
                var recColl = db.GetCollection<Recordings>();
                var rulesColl = db.GetCollection<Rules>();
                var eventsColl = db.GetCollection<Events>();

                // These locals carry the last stored media across iterations of the projection
                // below, so consecutive events that share a recording reuse it.
                Snapshots snapshot = null;
                Recordings recording = null;

                // Batch-fetch all needed rules in one query instead of one FindById per event
                var neededRuleIds = events
                    .Where(i => i.Rule != null)
                    .Select(i => i.Rule.Id)
                    .Distinct()
                    .ToHashSet();

                // Scans the Rules collection once and keeps only the Uids some event needs. When
                // no event has a rule, the scan is skipped. The collection must hold each Uid at
                // most once, because a duplicate makes ToDictionary throw and the whole batch is
                // then only logged.
                var ruleCache = neededRuleIds.Count > 0
                    ? rulesColl.FindAll()
                        .Where(r => neededRuleIds.Contains(r.Uid))
                        .ToDictionary(r => r.Uid)
                    : new Dictionary<Guid, Rules>();

                var bulk = events.Select(i =>
                {
                    var s = StoreSnapshot(snapColl, i.Snapshot, snapshot);
                    snapshot = s ?? snapshot;
                    // Example: events with recording Index 7, then none, then 7 again. The last
                    // non-null recording is kept, so the third event matches it and skips the
                    // FindById.
                    var r = StoreRecording(recColl, i.Recording, recording);
                    recording = r ?? recording;
                    Rules rule = null;
                    if (i.Rule != null)
                    {
                        // An event whose rule id is not stored keeps a null rule, because
                        // TryGetValue leaves the variable null on a miss.
                        ruleCache.TryGetValue(i.Rule.Id, out rule);
                    }
                    // EventTime is stored in UTC. The From/To of GetEvents and the cutoffs of
                    // RemoveOlder and FreeDbSpace are compared against these stored values.
                    return new Events(i.EventType, i.Origin, i.SubOrigin, i.Gender, i.Age, i.Speed,
                                      rule, i.ObjectNumber, i.ObjectFrame, i.EventTime.ToUniversalTime(), r, s);
                },
                e => { e.Log(); });
                // Documents are written in batches of up to 5000.
                eventsColl.InsertBulk(bulk, 5000);
            }
            catch (LiteException liteEx)
            {
                // On error code 105, FreeDbSpace trims the oldest third of the event time span.
                // The failed batch is not retried: it is logged and dropped.
                if (liteEx.ErrorCode == 105)
                {
                    FreeDbSpace();
                }
                Loggers.LoggerEx.Log(liteEx, "");
            }
            catch (Exception e)
            {
                e.Log();
            }
        }

        /// <summary>
        /// Frees disk space when database is full: removes oldest events, then snapshots and recordings
        /// within the same time range. Uses min/max time to define a range (a third of the span) to cut.
        /// </summary>
        private void FreeDbSpace()
        {
            try
            {
                var db = GetDB();
                var eventsColl = db.GetCollection<Events>();
                // An empty collection has no Min/Max to read, so it returns before querying them.
                if (eventsColl.Count() == 0)
                    return;

                var minTime = eventsColl.Min(Events.EventTimeName).AsDateTime;
                var maxTime = eventsColl.Max(Events.EventTimeName).AsDateTime;
                // When all events share one timestamp the span is zero, and no cutoff could remove
                // anything.
                if (minTime >= maxTime)
                    return;

                // Remove 33% of the time span from the beginning (at least something so we make progress)
                var span = maxTime - minTime;
                // Example: min 00:00 and max 09:00 give a 9-hour span and a cutoff of 03:00.
                // Integer tick division rounds down, and LT is strict, so events exactly at the
                // cutoff stay.
                var cutoff = minTime + TimeSpan.FromTicks(span.Ticks / 3);
                var snapColl = db.GetCollection<Snapshots>();
                var recColl = db.GetCollection<Recordings>();
                var eventsRemoved = eventsColl.DeleteMany(Query.LT(Events.EventTimeName, cutoff));
                // Snapshots and recordings are cut by their own timestamps with the same cutoff,
                // whether or not a remaining event still references them.
                var snapsRemoved = snapColl.DeleteMany(Query.LT("SnapshotTime", cutoff));
                var recRemoved = recColl.DeleteMany(Query.LT("RecordingTime", cutoff));
                Loggers.LoggerEx.Log($"FreeDbSpace: cutoff={cutoff:s} removed events={eventsRemoved} snapshots={snapsRemoved} recordings={recRemoved}", "");
            }
            catch (Exception e)
            {
                e.Log();
            }
        }

        /// <summary>
        /// Returns the stored Snapshots for media.Index, inserting one first when none exists, or
        /// null for null media. If Insert throws, the new unsaved object is still returned after
        /// logging. If FindById throws, null is returned.
        /// </summary>
        private Snapshots StoreSnapshot(LiteDB.ILiteCollection<Snapshots> conn, MediaStoragePackModel media, Snapshots snap)
        {
            if (media == null) return null;

            Snapshots data = null;
            try
            {
                data = conn.FindById(media.Index);
                if (data == null)
                {
                    data = new Snapshots
                           {
                               SnapshotsId = media.Index,
                               FileName = media.FileName,
                               SnapshotTime = media.Time
                           };
                    conn.Insert(data);
                }
            }
            catch (Exception e)
            {
                e.Log();
            }

            return data;
        }

        /// <summary>
        /// Same find-or-insert as StoreSnapshot, with a shortcut that returns the previous
        /// recording when its id equals media.Index.
        /// </summary>
        private Recordings StoreRecording(LiteDB.ILiteCollection<Recordings> conn, MediaStoragePackModel media, Recordings rec)
        {
            if (media == null) return null;
            // With no previous recording the comparison is against -1, so a pack whose Index is -1
            // yields null rather than a stored document.
            if (media.Index == (rec?.RecordingsId ?? -1)) return rec;

            Recordings data = null;
            try
            {
                data = conn.FindById(media.Index);
                if (data == null)
                {
                    data = new Recordings
                           {
                               RecordingsId = media.Index,
                               FileName = media.FileName,
                               RecordingTime = media.Time
                           };
                    conn.Insert(data);
                }
            }
            catch (Exception e)
            {
                e.Log();
            }

            return data;
        }

        #endregion

        #endregion

        /// <summary>
        /// Returns up to count events in the inclusive range From..To, newest first. Origins and
        /// the rule map narrow the result (see Matches). Each event comes with its rule and media
        /// as models, and any exception gives an empty array.
        /// </summary>
        public StorageEventModel[] GetEvents(StatisticsFiltersModel filter, int count)
        {
            var timer = new Stopwatch();
            timer.Start();
            try
            {
                // A rule map whose entries all lack event types selects nothing.
                if (filter.SourceData != null && filter.SourceData.All(kv => (kv.Value?.Length ?? 0) == 0))
                    return new StorageEventModel[0];

                var conn = GetDB();
                var info = conn.GetCollection<Events>();
                // Query.Between includes both bounds. From and To are compared against the stored
                // UTC event times.
                var exp = Query.Between(Events.EventTimeName, filter.From, filter.To);

                // Include resolves the Rule, Snapshot and Recording references. Without it, only
                // their ids would be loaded.
                var events = info.Include(i => i.Rule).Include(i => i.Snapshot).Include(i => i.Recording).Find(exp, 0, int.MaxValue)
                                 .Where(i => Matches(filter, i))
                                 .OrderByDescending(i => i.EventTime).Take(count)
                                 .Select(i =>
                                         {
                                             // The rule model leaves out Content, so callers see
                                             // only identity, name, type and lifetime.
                                             var r = i.Rule == null ? null : new RuleModel
                                                                             {
                                                                                 Id = i.Rule.Uid,
                                                                                 Created = i.Rule.RuleCreateTime,
                                                                                 Name = i.Rule.Name,
                                                                                 Removed = i.Rule.RuleRemoveTime,
                                                                                 RuleType = i.Rule.RuleType
                                                                             };

                                             return new StorageEventModel(i.EventType, i.Origin, i.SubOrigin, i.Gender,
                                                                          i.Age, i.Speed, r, i.ObjectId, i.ObjectFrame,
                                                                          i.EventTime, i.Recording == null
                                                                                           ? null
                                                                                           : new MediaStoragePackModel
                                                                                             {
                                                                                                 Index = i.Recording
                                                                                                        .RecordingsId,
                                                                                                 Time = i.Recording
                                                                                                        .RecordingTime,
                                                                                                 FileName = i.Recording
                                                                                                        .FileName,
                                                                                                 MType = MimeType.Video
                                                                                             }, i.Snapshot == null
                                                                                                    ? null
                                                                                                    : new
                                                                                                      MediaStoragePackModel
                                                                                                      {
                                                                                                          Index = i
                                                                                                                 .Snapshot
                                                                                                                 .SnapshotsId,
                                                                                                          Time = i
                                                                                                                 .Snapshot
                                                                                                                 .SnapshotTime,
                                                                                                          FileName = i
                                                                                                                 .Snapshot
                                                                                                                 .FileName,
                                                                                                          MType = MimeType
                                                                                                                 .Image
                                                                                                      }
                                             );
                                         }).ToArray();
                LoggerEx.LogDebug1($"GetEvents: {events.Length}");

                // Loads every snapshot in the same range, keyed by Index, to replace the packs
                // built from the Include above.
                var snapshotColl = conn.GetCollection<Snapshots>();
                var snapExp = Query.Between("SnapshotTime", new LiteDB.BsonValue(filter.From),
                                            new LiteDB.BsonValue(filter.To));

                var snapDic = snapshotColl.Find(snapExp, 0, int.MaxValue).Select(i =>
                                                                                     MediaStoragePack.MediaStoragePackCreate(MimeType.Image,
                                                                                                i.SnapshotsId,
                                                                                                i.FileName,
                                                                                                i.SnapshotTime).Convert(),
                                                                                 e => { e.Log(); })
                                        .ToDictionary(i => i.Index, i => i);

                var recordColl = conn.GetCollection<Recordings>();
                var recExp = Query.Between("RecordingTime", new LiteDB.BsonValue(filter.From),
                                           new LiteDB.BsonValue(filter.To));

                // Loads recordings in the range into a dictionary keyed by Index, in the same way
                // as the snapshots.
                var recordDic = recordColl.Find(recExp, 0, int.MaxValue).Select(i =>
                                                                                     MediaStoragePack.MediaStoragePackCreate(MimeType.Video,
                                                                                                i.RecordingsId,
                                                                                                i.FileName,
                                                                                                i.RecordingTime).Convert(),
                                                                                 e => { e.Log(); })
                                          .ToDictionary(i => i.Index, i => i);

                // Get is given the current pack as fallback. Media outside From..To, or missing
                // from the dictionaries, keeps the pack built from the Include.
                events.Where(i => i.Recording != null || i.Snapshot != null).ForEach(e =>
                                                                                     {
                                                                                         if (e.Recording != null)
                                                                                             e.Recording = recordDic
                                                                                                 .Get(e.Recording.Index,
                                                                                                      e.Recording);

                                                                                         if (e.Snapshot != null)
                                                                                             e.Snapshot = snapDic
                                                                                                 .Get(e.Snapshot.Index,
                                                                                                      e.Snapshot);
                                                                                     }, e => { e.Log(); });

                return events;
            }
            catch (Exception e)
            {
                e.Log();
            }

            // Reached only after an exception, which the caller cannot tell apart from an empty
            // result.
            return new StorageEventModel[0];
        }

        /// <summary>
        /// Origins, when given, and the rule map (rule id to event types, Guid.Empty for events
        /// without a rule), when given, narrow the time range.
        /// </summary>
        private static bool Matches(StatisticsFiltersModel filter, Events e)
        {
            // A null or empty Origins array applies no origin filter.
            if (filter.Origins != null && filter.Origins.Length != 0 && !filter.Origins.Contains(e.Origin))
                return false;
            // Example: SourceData {G1: [2, 5], Guid.Empty: [1]}. An event with rule G1 and type 5
            // passes, but an event with no rule and type 2 fails, because its Guid.Empty entry
            // lists only 1. A null value in the map matches nothing.
            return filter.SourceData == null
                   || filter.SourceData.Any(kv => kv.Key == (e.Rule?.Uid ?? Guid.Empty) && (kv.Value?.Contains((int)e.EventType) ?? false));
        }

        /// <summary>
        /// Lists recordings whose RecordingTime lies in the inclusive range from..to, as video
        /// packs. An error gives an empty array.
        /// </summary>
        public MediaStoragePackModel[] GetRecordings(DateTime @from, DateTime to)
        {
            try
            {
                var conn = GetDB();
                var recordColl = conn.GetCollection<Recordings>();
                var exp = Query.Between("RecordingTime", new LiteDB.BsonValue(from), new LiteDB.BsonValue(to));

                return recordColl.Find(exp, 0, int.MaxValue).Select(i =>
                                                                        MediaStoragePack.MediaStoragePackCreate(MimeType.Video, i.RecordingsId,
                                                                                   i.FileName, i.RecordingTime).Convert(),
                                                                    e => { e.Log(); }).ToArray();
            }
            catch (Exception e)
            {
                e.Log();
            }

            return new MediaStoragePackModel[0];
        }

        /// <summary>
        /// Lists snapshots whose SnapshotTime lies in the inclusive range from..to, as image packs.
        /// An error gives an empty array.
        /// </summary>
        public MediaStoragePackModel[] GetSnapshots(DateTime @from, DateTime to)
        {
            try
            {
                var conn = GetDB();
                var snapshotColl = conn.GetCollection<Snapshots>();
                var exp = Query.Between("SnapshotTime", new LiteDB.BsonValue(from), new LiteDB.BsonValue(to));

                return snapshotColl.Find(exp, 0, int.MaxValue).Select(i =>
                                                                          MediaStoragePack.MediaStoragePackCreate(MimeType.Image, i.SnapshotsId,
                                                                                     i.FileName, i.SnapshotTime)
                                                                             .Convert(),
                                                                      e => { e.Log(); }).ToArray();
            }
            catch (Exception e)
            {
                e.Log();
            }

            return new MediaStoragePackModel[0];
        }

        /// <summary>
        /// Looks the snapshot up by its id alone, returning null when none exists or on error.
        /// </summary>
        public MediaStoragePack GetSnapshotData(int index, DateTime time)
        {
            try
            {
                var conn = GetDB();
                var snapshotColl = conn.GetCollection<Snapshots>();
                var data = snapshotColl.FindById(index);
                if (data == null)
                    return null;

                return MediaStoragePack.MediaStoragePackCreate(MimeType.Image, index, data.FileName, data.SnapshotTime);
            }
            catch (Exception e)
            {
                e.Log();
            }

            return null;
        }

        public IDisposable InvokeSafe(Action act)
        {
            // Runs act on the same scheduler as the stream handlers. Errors go to the log, and the
            // returned handle comes from CommonEx.Invoke.
            return CommonEx.Invoke(_ctx, act, err => err.Log());
        }

        /// <summary>
        /// Returns every stored rule, including those with RuleRemoveTime set. Content is not
        /// copied.
        /// </summary>
        public RuleModel[] GetStoredRules()
        {
            try
            {
                var conn = GetDB();
                var rulesColl = conn.GetCollection<Rules>();

                var data = rulesColl.FindAll();

                return data.Select(i =>
                                       new RuleModel
                                       {
                                           Id = i.Uid,
                                           Name = i.Name,
                                           RuleType = i.RuleType,
                                           Created = i.RuleCreateTime,
                                           Removed = i.RuleRemoveTime
                                       }).ToArray();
            }
            catch (Exception e)
            {
                e.Log();
            }

            return new RuleModel[0];
        }

        /// <summary>
        /// Deletes snapshots and recordings by id according to MType. Packs of any other type are
        /// ignored. There is no try around GetDB, so a failure there reaches the caller, while each
        /// delete logs its own error.
        /// </summary>
        public void RemoveMedia(MediaStoragePack[] value)
        {
            var conn = GetDB();
            var colsn = conn.GetCollection<Snapshots>();
            var colre = conn.GetCollection<Recordings>();

            var snaps = value.Where(i => i.MType == MimeType.Image).ToArray();
            var recs = value.Where(i => i.MType == MimeType.Video).ToArray();

            snaps.ForEach(i => { colsn.Delete(i.Index); }, e => { e.Log(); });
            recs.ForEach(i => { colre.Delete(i.Index); }, e => { e.Log(); });
        }

        /// <summary>
        /// Deletes events, snapshots and recordings older than the later of inTime and 30 days
        /// before now. Anything older than 30 days always goes. Example: inTime 10 days ago cuts at
        /// 10 days, while inTime 60 days ago still cuts at 30.
        /// </summary>
        public void RemoveOlder(DateTime inTime)
        {
            const int daysMax = 30;
            var minInTime = DateTime.UtcNow - TimeSpan.FromDays(daysMax);

            var endDate = inTime > minInTime ? inTime : minInTime;

            var conn = GetDB();
            var coll = conn.GetCollection<Events>();
            var colsn = conn.GetCollection<Snapshots>();
            var colre = conn.GetCollection<Recordings>();

            var ev = coll.DeleteMany(Query.LT(Events.EventTimeName, endDate));
            var sn = colsn.DeleteMany(Query.LT("SnapshotTime", endDate));
            var re = colre.DeleteMany(Query.LT("RecordingTime", endDate));

            // The summary is logged only when at least one document was removed.
            var sum = ev + sn + re;
            if (sum > 0)
            {
                LoggerEx.LogDebug1(Environment.NewLine + "REMOVE OLDER THAN " + endDate.ToLongDateString() + " - " +
                               endDate.ToLongTimeString() +
                               $"{Environment.NewLine}events = {ev}" +
                               $"{Environment.NewLine}snapshots = {sn}" +
                               $"{Environment.NewLine}recordings = {re}");
            }
        }

        /// <summary>
        /// Sets RuleRemoveTime only while it is unset, so the first removal time is kept. An
        /// unknown Uid is ignored. Exceptions are not caught here and reach the ForEach error
        /// callback in StoreRule.
        /// </summary>
        private void SetRemoved(LiteDB.ILiteCollection<Rules> col, Guid r)
        {
            var exp = Query.EQ(Rules.UidName, r);
            var s = col.FindOne(exp);
            if (s != null && s.RuleRemoveTime == default)
            {
                s.RuleRemoveTime = DateTime.UtcNow;
                col.Update(s);
            }
        }

        /// <summary>
        /// Upserts a rule by Uid. A missing rule is inserted with the current UTC time as its
        /// creation time. An existing document is updated from the new rule through Rules.Update
        /// and written back as the stored document. Errors are logged.
        /// </summary>
        private void SetRule(LiteDB.ILiteCollection<Rules> col, RuleTypesModels module, Guid id, string name,
                             string data)
        {
            try
            {
                var rule = new Rules {RuleType = module, RuleCreateTime = DateTime.UtcNow, Uid = id, Name = name, Content = data};
                var exp = Query.EQ(Rules.UidName, id);

                var exists = col.FindOne(exp);
                if (exists == null)
                {
                    col.Insert(rule);
                }
                else
                {
                    exists.Update(rule);
                    col.Update(exists);
                }
            }
            catch (Exception e)
            {
                e.Log();
            }
        }

        /// <summary>
        /// Declared with new, so it hides the base method rather than overriding it. A call through
        /// an EntityDb-typed reference runs only the base Dispose and leaves both subscriptions
        /// alive.
        /// </summary>
        public new void Dispose()
        {
            _disposables.Dispose();
            base.Dispose();
        }
    }
}
