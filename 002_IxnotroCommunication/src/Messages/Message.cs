/*
 * Defines the base type for outgoing HTTP messages and a helper that blocks on a task. Each
 * Message carries an id, a group id shared by its subtype, send timing and headers. SendSync posts
 * it to BaseAddress plus ApiAddress. It keys both the body and the reply with an MD5 hash of a
 * nonce and two headers, then parses the reply as a Response. Reset backs off SendAfter, Clutch
 * and Release flag a message as in use, and NotifyError pushes a failure to subscribers of
 * ObserveResponse.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reactive.Subjects;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using Ixnotro.Common.Utils;
using Ixnotro.Communication.Models;
using Newtonsoft.Json;
using UtilsCommon;

namespace Ixnotro.Communication.Messages
{
    public static class Task
    {
        /// <summary>
        /// System.Threading.Tasks.Task is named in full because this class is itself called Task.
        /// The await runs on the thread pool while the caller blocks; a failure surfaces from Wait
        /// wrapped in an AggregateException.
        /// </summary>
        public static R RunSync<R>(this System.Threading.Tasks.Task<R> self)
        {
            var task = System.Threading.Tasks.Task.Run(async () => await self);
            task.Wait();
            return task.Result;
        }
    }

    public abstract class Message
    {
        private bool _clutched;

        /// <summary>
        /// Maps each character returned by Path.GetInvalidFileNameChars to the character whose code
        /// is that character's position in the array; generated ids are rewritten through it.
        /// </summary>
        private static readonly IReadOnlyDictionary<char, char> Map = Path.GetInvalidFileNameChars()
            .Select((i, c) => new { i, c })
            .ToDictionary(i => i.i, i => (char) i.c);

        public abstract string ApiAddress { get; }
        public abstract IReadOnlyDictionary<string, string> Headers { get; }

        protected abstract HttpContent GetContent(byte[] key);
        public abstract string GetStringContent();
        protected abstract HttpContent GetContent();
        protected abstract string GetLog();

        /// <summary>
        /// ReplaySubject(1) replays the latest response to anyone who subscribes after it was
        /// pushed.
        /// </summary>
        protected readonly ISubject<ResponseModel> SubjResponse = new ReplaySubject<ResponseModel>(1);
        public Guid UniqueGroupId { get; }

        public IObservable<ResponseModel> ObserveResponse => SubjResponse;

        public string Id { get; }
        private int _sendDelay = 1;
        public DateTime InitialTime { get; }
        public DateTime SendAfter { get; protected set; }
        public string BaseAddress { get; }

        protected Message(Guid uniqueGroupId, string id, string baseAddr, DateTime? initial = null)
        {
            this.UniqueGroupId = uniqueGroupId;
            // Without an id, one is built from a new Guid: its 16 bytes encode to 24 Base64
            // characters, and any character found in Map is replaced.
            Id = id ?? new string(Convert.ToBase64String(Guid.NewGuid().ToByteArray()).Select(i => Map.ContainsKey(i) ? Map[i] : i).ToArray());
            BaseAddress = baseAddr;
            // Both times start equal, so a new message is due at once.
            InitialTime = SendAfter = initial ?? DateTime.UtcNow;
        }

        public void Reset()
        {
            // The delay doubles before use and is capped at 64, so successive calls wait 2, 4, 8,
            // 16, 32, 64, 64 seconds from now.
            _sendDelay = Math.Min(_sendDelay * 2, 64);
            SendAfter = DateTime.UtcNow + TimeSpan.FromSeconds(_sendDelay);
        }

        private readonly object _sync = new object();

        public bool Clutched()
        {
            lock (_sync) return _clutched;
        }

        public void Clutch()
        {
            _clutched = true;
        }

        public void Release()
        {
            _clutched = false;
        }

        public enum MessageSendResult
        {
            Done
            , Restart
            , Drop
        }

        public ResponseModel SendSync(HttpClient http, bool encoded = true)
        {
            // Any exception, including a subtype's NotSupportedException from GetContent() when
            // encoded is false, becomes a response with code -1 and the exception text.
            using (new Loggers.Elapser(ApiAddress))
            {
                try
                {
                    Loggers.Write.LogDebug1("sending: " + ApiAddress);
                    var respStr = SendInternalSync(http, encode: encoded);
                    return ParseResponse(respStr);
                }
                catch (Exception ex)
                {
                    Loggers.Write.Log(ex, BaseAddress);
                    return new ResponseModel(new Response() {code = -1, msg = ex.Message}, ex.Message);
                }
            }
        }

        private string SendInternalSync(HttpClient http, bool encode)
        {
            string consoleLog = null;
            var log = GetLog();
            if (log != null)
            {
                consoleLog = " Sending: " + BaseAddress + " " + Environment.NewLine + " " + GetType().Name + " " + Environment.NewLine + " " + log;
            }
            var fullAddress = BaseAddress + ApiAddress;
            using (var request = new HttpRequestMessage(HttpMethod.Post, fullAddress))
            {
                // The nonce is the current POSIX time as text; it is sent as X-Nonce and also
                // feeds the key, so the header and the key agree.
                var nonce = ConverterEx.GetPosix(DateTime.UtcNow).ToString();
                request.Headers.TryAddWithoutValidation("X-Nonce", nonce);
                Headers.ToList().ForEach(it => request.Headers.TryAddWithoutValidation(it.Key, it.Value));

                if (ApiAddress == "api/v1/event/snapshot")
                {
                    var log1 = string.Join(Environment.NewLine, request.Headers.Select(kv => kv.Key + ":" + string.Join(".", kv.Value)));
                    Loggers.Write.Log("HEADERS:" + Environment.NewLine + log1);
                }
                // When encoding, Headers must hold X-Location and X-Client, or the indexer throws.
                // Unencoded sends hash a fixed preimage, and the resulting key is not used.
                var preimage = encode ? nonce + Headers["X-Location"] + Headers["X-Client"] + "<SALT_PLACEHOLDER>" : "none";

                using (var md5 = MD5.Create())
                {
                    // The 16-byte MD5 of the preimage is the key both for encrypting the body and
                    // for decrypting the reply.
                    var key = md5.ComputeHash(Encoding.ASCII.GetBytes(preimage));
                    var content = encode ? GetContent(key) : GetContent();
                    request.Content = content;

                    // Blocks on both the send and the body read through RunSync.
                    var respStr = http.SendAsync(request).RunSync().Content.ReadAsStringAsync().RunSync();
                    var decodedString = encode ? respStr.DecryptAes(key) : respStr;

                    if (consoleLog != null)
                    {
                        Loggers.Write.LogDebug1(Environment.NewLine + "[V]" + Environment.NewLine + consoleLog);
                        Loggers.Write.LogDebug1(consoleLog);
                    }

                    return decodedString;
                }
            }
        }

        private ResponseModel ParseResponse(string respStr)
        {
            try
            {
                // A reply that is not valid Response JSON yields code -3, with the raw text kept.
                var response = JsonConvert.DeserializeObject<Response>(respStr);
                return new ResponseModel(response, respStr);
            }
            catch (Exception e)
            {
                Loggers.Write.Log(e, respStr);
            }
            return new ResponseModel(new Response() { code = -3 }, respStr);
        }

        protected virtual MessageSendResult NotifyError(string error)
        {
            try
            {
                SubjResponse.OnNext(new ResponseModel(new Response() { code = -1, msg = error }, error));
            }
            catch (Exception e)
            {
                Loggers.Write.Log(e);
            }
            // Always returns Drop after trying to publish the error with code -1.
            return MessageSendResult.Drop;
        }
    }
}
