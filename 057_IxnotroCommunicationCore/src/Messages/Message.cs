/*
 * Base for the client's API messages: each instance posts one request to BaseAddress + ApiAddress
 * and turns the reply into a ResponseModel. SendAsync drives the flow through SendInternal.
 * SendInternal adds the nonce and subclass headers and derives an MD5 key from header values and
 * the class constant. It then asks the subclass for content encrypted with that key and decrypts
 * the reply before ParseResponse reads it. Exceptions from the send come back as ResponseModel
 * codes rather than propagating. Retry state (the Clutch/Release flag and the SendAfter backoff)
 * is guarded by one lock.
 */
using Ixnotro.Common.Utils;
using Ixnotro.Communication.Core.Models;
using Loggers;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reactive.Subjects;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using UtilsCommon;

namespace Ixnotro.Communication.Core.Messages
    {
    public abstract class Message
        {
        private const string MessageStaticAesKey = "STATIC_AES_KEY_PLACEHOLDER";

        private bool _clutched;
        /// <summary>
        /// Replays only the latest response to late subscribers of ObserveResponse; in this class
        /// only NotifyError pushes to it.
        /// </summary>
        protected readonly ISubject<ResponseModel> SubjResponse = new ReplaySubject<ResponseModel>(bufferSize: 1);

        /// <summary>
        /// Backoff in seconds; Reset doubles it before use, so the first retry waits 2 s.
        /// </summary>
        private int _sendDelay = 1;
        private readonly object _sync = new();
        public abstract string ApiAddress { get; }

        public abstract IReadOnlyDictionary<string, string> Headers { get; }
        /// <summary>
        /// When false, SendInternal skips encryption and calls the parameterless GetContent, which
        /// this class rejects.
        /// </summary>
        public bool Encoded { get; protected set; } = true;

        protected abstract HttpContent GetContent(byte[] key);

        public abstract string GetStringContent();

        /// <summary>
        /// Returning null suppresses SendInternal's send log line.
        /// </summary>
        protected abstract string GetLog();

        /// <summary>
        /// A null id gets a generated one; SendAfter starts at InitialTime, so a new message is due
        /// at once.
        /// </summary>
        protected Message(string uniqueGroupId, string id, string baseAddr, DateTime? initial = null)
            {
            UniqueGroupId = uniqueGroupId;
            Id = id ?? GenerateSafeId();
            BaseAddress = baseAddr;
            var time = initial ?? DateTime.UtcNow;
            InitialTime = time;
            SendAfter = time;
            }

        /// <summary>
        /// Base64 of a new GUID (24 chars) with file-name-invalid characters such as '/' replaced
        /// by '_', so "ab/c..." becomes "ab_c...".
        /// </summary>
        private static string GenerateSafeId()
            {
            var guidString = Convert.ToBase64String(Guid.NewGuid().ToByteArray());

            return new string(guidString.Select(c => _invalidFileNameChars.Contains(c) ? '_' : c).ToArray());
            }

        private static readonly HashSet<char> _invalidFileNameChars = new HashSet<char>(Path.GetInvalidFileNameChars());
        /// <summary>
        /// No-op hook; overrides may switch the endpoint before a resend.
        /// </summary>
        public virtual void UpdateCache() {}

        public IObservable<ResponseModel> ObserveResponse => SubjResponse;
        public string Id { get; }
        public DateTime InitialTime { get; }
        public DateTime SendAfter { get; private set; }
        public string BaseAddress { get; }
        public string UniqueGroupId { get; }
        public bool Clutched()
            {
            lock (_sync)
                return _clutched;
            }

        public void Clutch()
            {
            lock (_sync)
                {
                _clutched = true;
                }
            }

        public void Release()
            {
            lock (_sync)
                {
                _clutched = false;
                }
            }

        /// <summary>
        /// Doubles the delay, capped at 64: successive calls push SendAfter to now + 2, 4, 8, 16,
        /// 32, 64, 64... seconds.
        /// </summary>
        public void Reset()
            {
            lock (_sync)
                {
                _sendDelay = Math.Min(_sendDelay * 2, 64);
                SendAfter = DateTime.UtcNow + TimeSpan.FromSeconds(_sendDelay);
                }
            }

        /// <summary>
        /// Hook called after every attempt, with either the parsed reply or the error model.
        /// </summary>
        protected virtual void ResultSync(ResponseModel resp, DateTime start)
            {
            }

        /// <summary>
        /// Exceptions from sending, parsing or ResultSync, including cancellation and a missing key
        /// header, are caught and returned as a code -1 model carrying the exception message.
        /// </summary>
        public async Task<ResponseModel> SendAsync(HttpClient http, CancellationToken tok)
            {
            using (new Elapser(ApiAddress))
                {
                var start = DateTime.UtcNow;

                try
                    {
                    string respStr = await SendInternal(http, tok);
                    var parsedResp = ParseResponse(respStr);
                    ResultSync(parsedResp, start);
                    return parsedResp;
                    }
                catch (Exception e)
                    {
                    e.LogDebug1(GetType().FullName ?? "");

                    var error = new ResponseModel(new Response() { code = -1, msg = e.Message }, e.Message);
                    // ResultSync is called again with the error model; a second failure is ignored
                    // so the error is still returned.
                    try
                        {
                        ResultSync(error, start);
                        }
                    catch
                        {
                        }

                    return error;
                    }
                }
            }

        /// <summary>
        /// If deserializing throws, the failure is logged and a code -3 model keeps the raw text.
        /// </summary>
        private ResponseModel ParseResponse(string respStr)
            {
            try
                {
                var parsedResp = JsonConvert.DeserializeObject<Response>(respStr);
                return new ResponseModel(parsedResp, respStr);
                }
            catch (Exception e)
                {
                e.Log(respStr);
                }

            return new ResponseModel(new Response() { code = -3 }, respStr);
            }

        /// <summary>
        /// Publishes the error text to subscribers as code -1 and tells the caller to drop the
        /// message.
        /// </summary>
        protected virtual MessageSendResult NotifyError(string error)
            {
            try
                {
                SubjResponse.OnNext(new ResponseModel(new Response() { code = -1, msg = error }, error));
                }
            catch (Exception e)
                {
                e.Log();
                }

            return MessageSendResult.Drop;
            }

        /// <summary>
        /// Only reached when Encoded is false.
        /// </summary>
        protected virtual HttpContent GetContent()
            {
            throw new NotSupportedException(GetType().Name + " does not support unencoded mode.");
            }

        /// <summary>
        /// Returns the decrypted body, or "" when decryption throws; the HTTP status code is only
        /// logged, not checked.
        /// </summary>
        private async Task<string> SendInternal(HttpClient http, CancellationToken tok)
            {
            string log = null;
            string dbgLog = GetLog();
            if (dbgLog != null)
                {
                log = " Sending: " + BaseAddress + " " + GetType().Name + " " + dbgLog;
                }

            var addr = BaseAddress + ApiAddress;

            using (HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Post, addr))
                {
                string headerName = "X-Nonce";
                // The same nonce string goes into the header and into the key, tying each key to
                // one request.
                string headerValue = ConverterEx.GetPosix(DateTime.UtcNow).ToString();
                request.Headers.TryAddWithoutValidation(headerName, headerValue);

                Headers.ToList().ForEach(it => request.Headers.TryAddWithoutValidation(it.Key, it.Value));

                // Encoded mode requires Headers to hold X-Location and X-Client; a missing one
                // throws KeyNotFoundException, which SendAsync turns into code -1.
                string cryptkeyString = (Encoded) ? headerValue + Headers["X-Location"] + Headers["X-Client"] + MessageStaticAesKey : "none";

                using (var md5 = MD5.Create())
                    {
                    string respStr = "";
                    // MD5 yields a 16-byte key; in unencoded mode it is computed from "none", but
                    // neither the content nor the reply handling uses it.
                    var encKey = md5.ComputeHash(Encoding.ASCII.GetBytes(cryptkeyString));
                    HttpContent content = (Encoded) ? GetContent(encKey) : GetContent();

                    request.Content = content;
                    HttpResponseMessage response = await http.SendAsync(request, tok).ConfigureAwait(continueOnCapturedContext: false);

                    string httpContent = await response.Content.ReadAsStringAsync().ConfigureAwait(continueOnCapturedContext: false);
                    httpContent = httpContent.Trim();
                    try
                        {
                        // Blank replies come back as an empty string after Trim, and ParseResponse
                        // receives that.
                        bool toDecrypt = (!string.IsNullOrWhiteSpace(httpContent) && Encoded);
                        respStr = (toDecrypt) ? AesCryptEx.DecryptAes(httpContent, encKey) : httpContent;

                        if (log != null)
                            {
                            $"{log} code:{response?.StatusCode}".Log("");
                            }
                        }
                    catch (Exception e)
                        {
                        var name = GetType().FullName;
                        e.LogDebug1($"message: {name} {Environment.NewLine} try to decode: {httpContent}");
                        }

                    return respStr;
                    }
                }
            }

        protected string GetIfDebugLog(string log) =>
            "[Event] " + log;

        /// <summary>
        /// Outcome that NotifyError reports to its caller.
        /// </summary>
        public enum MessageSendResult
            {
            ///Everything is fine
            Done,
            //Need to reinit location/camera and try to send the message again
            Restart,
            //Show an error to user and drop the message
            Drop,
            }
        }
    }
