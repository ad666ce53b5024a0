/*
 * Keeps messages as encrypted files in a cache folder, with an in-memory index (IMemoryCache) that
 * is updated alongside the files. Store names each file by a UTC time prefix plus the message id,
 * and records that name with the prefix packed into a long. GetMessage reads a file back into a
 * Message, and Remove deletes the file and its index entry. The cleanup routine takes index
 * entries older than the configured number of days and deletes them in batches. One lock object
 * serialises every file and index access made through these methods, and TimePreffixFormat turns
 * time prefixes into sortable numbers.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Ixnotro.Common.Models;
using Ixnotro.Common.Utils;
using Ixnotro.Communication.Core.Models;
using System.Reactive.Linq;
using UtilsCommon;
using UtilsDisposables;
using Loggers;

namespace Ixnotro.Communication.Core.Messages.Cache
{
    public class CacheStorageOperations
    {
        /// <summary>
        /// Folder holding the cache files; the constructor creates it.
        /// </summary>
        private readonly string _cachePath;
        private readonly TimeSpan CheckTimeout = TimeSpan.FromSeconds(60);
        /// <summary>
        /// Age limit for cached files, built from the constructor's day count, so a value of 7
        /// keeps roughly one week of messages.
        /// </summary>
        private readonly TimeSpan CacheLength;
        private readonly IMemoryCache _imemCache;

        /// <summary>
        /// Guards both the cache folder and _imemCache, so file writes and deletes never run at the
        /// same time as index updates.
        /// </summary>
        private readonly object _sync = new object();
        private const string Extension = ".mst";
        public CacheStorageOperations(IMemoryCache imemCache, string cachePath, int days)
        {
            _imemCache = imemCache;
            _cachePath = cachePath;
            CacheLength = TimeSpan.FromDays(days);
            // DoSafe routes a failure to create the folder into the debug log instead of throwing
            // from the constructor.
            this.DoSafe(() => Directory.CreateDirectory(_cachePath), e => LoggerEx.LogDebug1(e));
        }

        public void Init()
        {
            // EnumerateFiles is lazy, so the folder is actually read while the index consumes the
            // sequence inside the lock.
            var pathsToPrefs = Directory.EnumerateFiles(_cachePath, "*"+Extension);
            lock (_sync)
                _imemCache.Init(pathsToPrefs);
        }

        /// <summary>
        /// Adds the folder and the ".mst" extension to a bare name such as prefix plus id.
        /// </summary>
        private string GetFullMessageName(string name) => Path.Combine(_cachePath, name + Extension);

        internal void Store(Message msg)
        {
            lock (_sync)
                Serialize(_cachePath, msg);
        }

        public IDisposable RunCacheStorageManagement()
        {
            LoggerEx.LogDebug1("....> Run Cache Management");
            // The 60 second CheckTimeout and the cleanup routine go to ContinueAsync on the
            // immediate scheduler; disposing the returned subscription ends it.
            return UtilsCommon.ObservableExt
                    .ContinueAsync(System.Reactive.Concurrency.Scheduler.Immediate, CheckTimeout, ClearCacheStorage)
                    .Subscribe();
        }

        internal string[] GetCachedNames()
        {
            lock (_sync)
                return _imemCache.GetCachedNames();
        }

        internal void Remove(CacheMessage cchmsg)
        {
            // cchmsg.Path is the bare name, and its first 22 characters are the time prefix that
            // PackDateStringToLong reads below.
            var fName = GetFullMessageName(cchmsg.Path);
            lock (_sync)
            {
                try
                {
                    File.Delete(fName);
                }
                catch (Exception e)
                {
                    e.Log();
                }
                // A separate try block means the index entry is still removed when deleting the
                // file fails.
                try
                {
                    var pref = TimePreffixFormat.PackDateStringToLong(cchmsg.Path);
                    _imemCache.RemoveCache(pref);
                }
                catch (Exception e)
                {
                    e.Log();
                }
            }
        }

        async Task<bool> ClearCacheStorage()
        {
            try
            {
                // Packs the time that is CacheLength before now in the same way as the file
                // prefixes, so a plain long comparison can select older entries.
                var tresholdTime =
                    TimePreffixFormat.PackDateStringToLong(
                        TimePreffixFormat.GetPreffix(DateTime.UtcNow - CacheLength));


                PrefixMessage[] FilesToDelete;
                lock (_sync)
                {
                    FilesToDelete = _imemCache.PrepareCacheCleaning(tresholdTime);
                }
                
                // Works in batches of 100 and takes the lock once per batch. The one millisecond
                // delay frees the lock between batches, so Store and GetMessage can run during a
                // long cleanup.
                foreach (var arr in FilesToDelete.Buffer(100))
                {
                    lock (_sync)
                    {
                        foreach (var v in arr)
                        {
                            try
                            {
                                File.Delete(GetFullMessageName(v.Name));
                            }
                            catch (Exception e)
                            {
                                e.Log();
                            }

                            // The index entry is dropped even when the file could not be deleted.
                            _imemCache.RemoveCache(v.Prefix);
                        }
                    }
                    await Task.Delay(1);
                }
            }
            catch (Exception e)
            {
                e.Log();
            }
            
            // Errors are only logged, so the result is true in every case.
            return true;
        }
        
        internal CacheMessage GetMessage(string msgName)
        {
            var admsg = GetFullMessageName(msgName);
            // long.MinValue goes to HeaderBuilder for every message read from the cache.
            long preffix = long.MinValue;
            Message res = null;
            lock (_sync)
            {
                // The existence check and the read share one lock, so a concurrent Remove or
                // cleanup cannot delete the file between them.
                if (!File.Exists(admsg)) return null;
                res = DeserializeUnsafe(new FileInfo(admsg), preffix);
            }

            if (res == null)
            {
                return null;
            }
            // UpdateCache runs outside the lock because it works only on the message in memory.
            res.UpdateCache();

            return new CacheMessage(res, msgName);
        }
        
        void Serialize(string path, Message msg)
        {
            try
            {
                // Uses UTC, matching the threshold computed in ClearCacheStorage.
                var pref = TimePreffixFormat.GetPreffix(DateTime.UtcNow);
                // The file name starts with the 22-character prefix, so PackDateStringToLong can
                // read the time straight from the name.
                var subpath = pref + msg.Id + Extension;
                
                LoggerEx.LogDebug1("Serialize pref" + pref + subpath);
                
                var fileName = Path.Combine(path, subpath);
                // The cast to dynamic in ConvertMessageDynamic chooses the ConvertMessage overload
                // from the runtime type. A null model gives no encrypted text, and the write still
                // takes place.
                var msgs = ConvertMessageDynamic(msg);
                File.WriteAllText(fileName, msgs == null ? null : AesCryptEx.EncryptAes(msgs.Serialize()));
                // The index key is the file name without its extension, which is the same form
                // GetMessage and Remove take.
                _imemCache.InsertMessage(pref+msg.Id, TimePreffixFormat.PackDateStringToLong(pref));
            }
            catch (Exception e)
            {
                // Logs the API address so the failed message can be identified; the exception is
                // not rethrown to the caller.
                LoggerEx.LogDebug1("ERROR message address: "+msg.ApiAddress);
                LoggerEx.LogDebug1(e);
            }
        }

        
        Message DeserializeUnsafe(FileInfo file, long preffix)
        {
            try
            {
                var rd = AesCryptEx.DecryptAesSafe(File.ReadAllText(file.FullName));
                // rd?. turns a null from decryption into a null model instead of an exception.
                var msgModel = rd?.DeserializeSafe<MessageModel>();

                return ConvertModelDynamic(msgModel, preffix);
            }
            catch (Exception e)
            {
                e.Log();
                // Any failure while reading, decrypting or converting deletes the file, so the
                // same unreadable entry is not tried again.
                try { file.Delete(); } catch { }
            }

            return null;
        }
        
        /// <summary>
        /// Compares the first 14 characters in order. The first differing character decides the
        /// result, fully equal characters return false, and a value shorter than 14 returns true.
        /// </summary>
        private static bool SmallerThan(char[] val, char[] treshold)
        {
            var leng = 14;
            if(val.Length<leng) return true;
            var res = val.Take(leng).Zip(treshold.Take(leng), (v, t) => new {v,t}).SkipWhile(i => i.v==i.t).FirstOrDefault();
            if (res == null) return false;
            return res.v<res.t;
        }
        #region Converters
        /// <summary>
        /// Passing the message as dynamic makes overload resolution happen at run time. A type with
        /// no matching overload throws, and Serialize catches that exception.
        /// </summary>
        private static MessageModel ConvertMessageDynamic(dynamic msg)
        {
            return ConvertMessage(msg);
        }
        private static MessageModel ConvertMessage(MessageAnalyticsEvents msg)
        {
            return new MessageEventsModel()
            {
                Id = msg.Id,
                BaseAddress = msg.BaseAddress,
                Content = msg.Content.events.Select(i => new AnalyticsEventModel
                {
                    channel_id = i.channel_id, 
                    event_age = i.event_age, 
                    event_gender = i.event_gender, 
                    event_origin = i.event_origin, 
                    event_suborigin = i.event_suborigin, 
                    event_time = i.event_time, 
                    event_type = i.event_type,
                    metadata = i.meta_data != null ? new metacache {coords = i.meta_data.coords?.ToArray() ?? new double[0], speed = i.meta_data.speed} : null, 
                    object_id = i.object_id, 
                    record_id = i.record_id, 
                    snapshot_id = i.snapshot_id, 
                    source_id = i.source_id
                }).ToArray(),
                Counter = msg.Content.counters.Select(i => new CommonCounter(i.Key, i.Value), e => e.Log()).ToArray(),
                TypedCounter =
                msg.Content.typed_counters.Select(
                    i => i.Value.Select(v => new TypedCounter(i.Key, (CounterType) v.counter_type, v.count)), 
                    e => e.Log()
                    ).SelectMany(i => i).ToArray(),
                Headers = msg.Headers.Select(i => new[]{i.Key, i.Value}).ToList(),
            };
        }
        private static MessageModel ConvertMessage(MessageHeatMap msg) => new MessageHeatModel()
        {
            Id = msg.Id,
            BaseAddress = msg.BaseAddress,
            Content = msg.Content, 
            Headers = msg.Headers.Select(i => new[]{i.Key, i.Value}).ToList()
        };
        private static MessageModel ConvertMessage(MessageHistograms msg) => new MessageHistogramModel()
        {
            Id = msg.Id,
            BaseAddress = msg.BaseAddress,
            Content = msg.Content, 
            Headers = msg.Headers.Select(i => new[]{i.Key, i.Value}).ToList()
        };
        /// <summary>
        /// Returning null for these message types means Serialize encrypts no content for them.
        /// </summary>
        private static MessageModel ConvertMessage(MessageSnapshot c)
        {
            return null;
        }
        private static MessageModel ConvertMessage(MessageStoredSnapshot c)
        {
            return null;
        }
        private static MessageModel ConvertMessage(MessageLogs c)
        {
            return null;
        }
        private static MessageModel ConvertMessage(MessageChannelsPayment c)
        {
            return null;
        }
        private static MessageModel ConvertMessage(MessageEventInfos c)
        {
            return null;
        }
        private static MessageModel ConvertMessage(MessageChannelState c)
        {
            return null;
        }
        private static MessageModel ConvertMessage(MessageGetLocationInfos c)
        {
            return null;
        }

        private static Message ConvertModelDynamic(dynamic msgModel, long preffix)
        {
            return ConvertModel(msgModel, preffix);
        }

        private static Message ConvertModel(MessageHeatModel msgModel, long preffix)
        {
            // A missing header list gives an empty dictionary. A repeated key makes ToDictionary
            // throw, and DeserializeUnsafe then deletes the file.
            var headers = msgModel.Headers?.ToDictionary(i => i[0], i => i[1])??new Dictionary<string, string>();
            return new MessageHeatMap(msgModel.Content, 
                msgModel.BaseAddress, 
                headers,
                new HeaderBuilder(preffix), 
                msgModel.Id);
        }
        private static Message ConvertModel(MessageHistogramModel msgModel, long preffix)
        {
            var headers = msgModel.Headers?.ToDictionary(i => i[0], i => i[1])??new Dictionary<string, string>();
            LoggerEx.LogDebug1("Histogram message from cache!");
            return new MessageHistograms(msgModel.Content, 
                msgModel.BaseAddress, 
                headers,
                new HeaderBuilder(preffix), 
                msgModel.Id);
        }
        private static Message ConvertModel(MessageEventsModel msgModel, long preffix)
        {
            var headers = msgModel.Headers?.ToDictionary(i => i[0], i => i[1]) ?? new Dictionary<string, string>();
            // Takes the first event's channel_id. It is set inside Select, and ToArray runs that
            // selector before MessageAnalyticsEvents reads cid. With no events, cid stays null.
            string cid = null;
            var content = new RequestAnalytics(
                msgModel.Content.Select(i =>
                    {
                        if (cid == null)
                            cid = i.channel_id;
                        return new RequestAnalyticsEvents(
                            i.channel_id, 
                            i.source_id, 
                            i.event_type, 
                            i.event_origin, 
                            i.event_suborigin, 
                            i.event_age, 
                            i.event_gender, 
                            i.object_id, 
                            i.event_time, 
                            i.snapshot_id, 
                            i.record_id, 
                            i.metadata!=null?new MetaData(i.metadata.coords, i.metadata.speed):null
                        );
                    }
                    ).ToArray(), msgModel.Counter, msgModel.TypedCounter);
            return new MessageAnalyticsEvents(
                cid, 
                content, 
                msgModel.BaseAddress, 
                headers,
                new HeaderBuilder(preffix), 
                msgModel.Id);
        }

        #endregion
    }

    public static class TimePreffixFormat
    {
        /// <summary>
        /// The format has a fixed width of 22 characters, so every field sits at a known index.
        /// </summary>
        public const string TimeFormat = "yy_MM_dd_HH_mm_ss.ffff";

        public static string GetPreffix(DateTime time) => time.ToString(TimeFormat);
        
        public static long PackDateStringToLong(FileInfo fi) => PackDateStringToLong(fi.Name);

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
        public static long PackDateStringToLong(string s)
        {
            if (s == null) throw new ArgumentNullException(nameof(s));
            // Only the first 22 characters are read, so a full file name such as prefix plus id
            // plus extension is accepted.
            if (s.Length < 22) throw new FormatException("Expected format: yy_MM_dd_HH_mm_ss.ffff");

            // Считываем по 2 символа, преобразуя '0'..'9' в 0..9
            int y = (s[0]-'0')*10 + (s[1]-'0');
            // Separator positions 2, 5, 8, 11, 14 and 17 are skipped, and the digits are not
            // checked.
            int M = (s[3]-'0')*10 + (s[4]-'0');
            int d = (s[6]-'0')*10 + (s[7]-'0');
            int H = (s[9]-'0')*10 + (s[10]-'0');
            int m = (s[12]-'0')*10 + (s[13]-'0');
            int S = (s[15]-'0')*10 + (s[16]-'0');
            // The four fractional digits give ten-thousandths of a second.
            int f = (s[18]-'0')*1000 + (s[19]-'0')*100+ (s[20]-'0') * 10+ (s[21]-'0');

            // Собираем в одно число, где каждая пара "занимает" 2 цифры
            return ((((((y*100L + M)*100L + d)*100L + H)*100L + m)*100L + S)*10000L + f);
        }
    }
}
