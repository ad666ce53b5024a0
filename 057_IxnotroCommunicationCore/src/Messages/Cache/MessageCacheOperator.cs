/*
 * Declares the XML-serializable message models and the classes that resend cached messages.
 * MessageCacheOperator forwards store, read, remove and listing calls to a CacheStorageOperations
 * instance. CacheManager.Run passes a 60-second span and RunAllCache to the scheduler extension
 * ContinueAsync. Each sweep lists the cached names and splits them into at most 20 groups that run
 * concurrently. Each group sends its messages one at a time and removes every message whose
 * response code is not a resend code. Disposing the returned handle cancels the shared token,
 * which stops new sends.
 */
using System;
using System.Linq;
using System.Net.Http;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Serialization;
using Ixnotro.Common.Models;
using Ixnotro.Communication.Core.Models;
using Ixnotro.Communication.Core.Results;
using Loggers;
using UtilsCommon;
using UtilsDisposables;

namespace Ixnotro.Communication.Core.Messages.Cache
{
    /// <summary>
    /// XmlInclude lets XmlSerializer accept these derived types where a MessageModel is declared,
    /// so each new subclass needs its own attribute here.
    /// </summary>
    [XmlInclude(typeof(MessageHeatModel))]
    [XmlInclude(typeof(MessageHistogramModel))]
    [XmlInclude(typeof(MessageEventsModel))]
    [XmlInclude(typeof(StringIntModel))]
    public class MessageModel
    {
        public string Id { get; set; }
        public string BaseAddress { get; set; }
        public System.Collections.Generic.List<string[]> Headers { get; set; }
    }
    public class AnalyticsEventModel
    {
        public string channel_id { get; set; }
        public string source_id { get; set; }
        public int event_type { get; set; }
        public int event_origin { get; set; }
        public int event_suborigin { get; set; }
        public int event_age { get; set; }
        public int event_gender { get; set; }
        public int? object_id { get; set; }
        public string snapshot_id { get; set; }
        public string record_id { get; set; }
        public metacache metadata { get; set; }
        public System.DateTime event_time { get; set; }
    }

    public class MessageHeatModel : MessageModel
    {
        public RequestHeatmap Content { get; set; }
    }

    public class MessageHistogramModel : MessageModel
    {
        public RequestHistograms Content { get; set; }
    }

    public class metacache
    {
        public double[] coords { get; set; }
        public double speed { get; set; }
    }

    public class MessageEventsModel : MessageModel
    {
        public AnalyticsEventModel[] Content { get; set; }
        public CommonCounter[] Counter { get; set; }
        public TypedCounter[] TypedCounter { get; set; }
    }

    /// <summary>
    /// Holds no state of its own; every member hands straight to the storage object given at
    /// construction.
    /// </summary>
    public class MessageCacheOperator
    {
        public enum MessageOlderType
        {
            Older,
            Nearest,
        }

        private readonly CacheStorageOperations _cacheStorage;

        public MessageCacheOperator(CacheStorageOperations cacheStorage)
        {
            _cacheStorage = cacheStorage;
        }

        internal void Store(Message msg)
        {
            _cacheStorage.Store(msg);
        }

        internal CacheMessage GetMessage(string path)
        {
            return _cacheStorage.GetMessage(path);
        }

        internal IDisposable RunCacheStorageManagement()
        {
            return _cacheStorage.RunCacheStorageManagement();
        }

        internal void Remove(CacheMessage msg)
        {
            _cacheStorage.Remove(msg);
        }

        internal string[] GetCachedNames()
        {
            return _cacheStorage.GetCachedNames();
        }
    }

    /// <summary>
    /// Pairs a loaded message with the path it was requested by.
    /// </summary>
    internal class CacheMessage
    {
        public CacheMessage(Message msg, string path)
        {
            Msg = msg;
            Path = path;
        }

        public Message Msg { get; }
        public string Path { get; }
    }
    
    public class CacheManager
    {
        private readonly HttpClient _http;
        private readonly IObservable<bool> _obsOnline;
        /// <summary>
        /// Response codes for which a sent message stays cached to be tried again on a later sweep.
        /// </summary>
        private readonly ResponseCodes[] _resendOn;
        private readonly MessageCacheOperator _cacheOperator;
        private readonly string _chanId;

        public CacheManager(string chanId, HttpClient http, ResponseCodes[] resendOn,
            IObservable<bool> obsOnline,
            MessageCacheOperator cacheOperator)
        {
            _chanId = chanId;
            _cacheOperator = cacheOperator;
            _http = http;
            _obsOnline = obsOnline;
            _resendOn = resendOn;
        }

        public IDisposable Run()
        {
            return StartCache();
        }

        public IDisposable RunCacheStorageManagement()
        {
            return _cacheOperator.RunCacheStorageManagement();
        }

        private IDisposable StartCache()
        {
            // The composite gathers the token cancellation and the sweep subscription, so one
            // Dispose ends both.
            var ret = new CompositeTrack();
            var cts = new CancellationTokenSource();
            var tok = cts.Token;
            ret.Add(() =>
            {
                cts.Cancel();
                cts.Dispose();
            });
            // Hands a 60-second span and the sweep to ContinueAsync on the immediate scheduler.
            // The subscription is kept in the composite so that disposing releases it.
            ret.Add(ImmediateScheduler.Instance.ContinueAsync(TimeSpan.FromSeconds(60), () => RunAllCache(tok))
                .Subscribe());
            return ret;
        }

        private async Task<bool> ProceedOneMessage(string p, CancellationToken tok)
        {
            var msg = _cacheOperator.GetMessage(p);
            // A missing message or an already cancelled token skips the send and returns false.
            if (msg != null && !tok.IsCancellationRequested)
            {
                try
                {
                    var ret = await msg.Msg.SendAsync(_http, tok);
                    // Any code outside _resendOn counts as final, so the message is removed and
                    // the method returns true. A code in the list leaves the message for a later
                    // sweep.
                    if (_resendOn.All(i => i != ret.Response.Code))
                    {
                        _cacheOperator.Remove(msg);
                        return true;
                    }
                }
                catch (Exception e)
                {
                    // A send that throws is logged, and the message stays cached.
                    e.Log("Cache error");
                }
            }

            return false;
        }

        private async Task RunPackage(GroupNum[] pack, CancellationToken tok)
        {
            foreach (var name in pack)
            {
                // Cancellation is checked before each message, so a send already running finishes
                // but no new one starts.
                if (tok.IsCancellationRequested) return;
                await ProceedOneMessage(name.Name, tok);
            }
        }

        private async Task<int> RunAllCache(CancellationToken tok)
        {
            var clist = _cacheOperator.GetCachedNames();
            $"{_chanId, -20}cached messages: {clist.Length}".LogDebug1();
            // An empty cache returns 0 without starting any tasks.
            if (clist.Length == 0) return 0;

            try
            {
                // Taking the index modulo 20 spreads the names over at most 20 groups. Groups run
                // concurrently, and each group sends in list order. With 45 names, groups 0 to 4
                // get three names each (group 0 gets indices 0, 20 and 40), and groups 5 to 19 get
                // two each.
                await Task.WhenAll(clist.Select((i, c) => new GroupNum(i, c % 20), e => e.Log())
                    .GroupBy(i => i.Group).Select(i =>
                    {
                        var pack = i.Select(it => it, er => er.LogDebug1()).ToArray();
                        return RunPackage(pack, tok);
                    }, e => e.LogDebug1())
                    .ToArray());
            }
            catch (Exception e)
            {
                e.Log();
            }

            // The result counts the names found, not the messages sent or removed.
            return clist.Length;
        }

        /// <summary>
        /// Carries a cached name with its group index so GroupBy can split the list.
        /// </summary>
        private struct GroupNum
        {
            public string Name;
            public int Group;

            public GroupNum(string name, int group)
            {
                Name = name;
                Group = group;
            }
        }
    }
}
