// Stand-in for the cloud server that 057/045 talk to: a small HTTP listener on 127.0.0.1 that
// answers every endpoint the client posts to. It reads and writes bodies as the client does
// (AES keyed by MD5(X-Nonce + X-Location + X-Client + the client's static key); ping, sync_time,
// snapshot, event/snapshot and logs bodies come plain; every reply is encrypted) and answers
// {code, msg, result} with success and the result shapes the client reads. Commands handed in are
// given out once, on the next ping, as a real server gives out pending commands.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using Ixnotro.Common.Utils;
using Newtonsoft.Json;

namespace CloudServer
{
    public class CloudRequest
    {
        public string Path { get; set; }
        public IReadOnlyDictionary<string, string> Headers { get; set; }
        /// <summary>The body as the client meant it: decrypted JSON text, or raw bytes for the plain ones.</summary>
        public string Body { get; set; }
        public byte[] RawBody { get; set; }
        public DateTime Time { get; set; }
    }

    public class LocalCloudServer : IDisposable
    {
        /// <summary>The client's static AES key part (057 Message.MessageStaticAesKey).</summary>
        public const string StaticAesKey = "STATIC_AES_KEY_PLACEHOLDER";

        private static readonly HashSet<string> PlainBodies = new HashSet<string>
        {
            "api/v1/location/ping", "api/v1/location/sync_time", "api/v1/snapshot", "api/v1/event/snapshot", "api/v1/location/logs",
        };

        private readonly object _sync = new object();
        private readonly List<CloudRequest> _requests = new List<CloudRequest>();
        private readonly Queue<(int cmd, string[] prms)> _commands = new Queue<(int, string[])>();
        private string[] _channels = new string[0];
        private HttpListener _listener;

        public int Port { get; }
        public string BaseAddress => $"http://127.0.0.1:{Port}/";

        // Server-side state the replies are read from.
        public int[] EventTypes { get; set; } = new int[0];
        public uint UiPassword { get; set; }
        public uint LocationPermissions { get; set; }
        /// <summary>Payment/permission value the server keeps for every synced channel.</summary>
        public int ChannelPermission { get; set; }

        public LocalCloudServer(int port, params (int cmd, string[] prms)[] commands)
        {
            Port = port;
            foreach (var c in commands) _commands.Enqueue(c);
        }

        public IReadOnlyList<CloudRequest> Requests { get { lock (_sync) return _requests.ToArray(); } }

        public IReadOnlyList<CloudRequest> RequestsTo(string path) => Requests.Where(r => r.Path == path).ToArray();

        /// <summary>Queues a command for the next ping.</summary>
        public void AddCommand(int cmd, params string[] prms)
        {
            lock (_sync) _commands.Enqueue((cmd, prms));
        }

        public void Start()
        {
            _listener = new HttpListener();
            _listener.Prefixes.Add(BaseAddress);
            _listener.Start();
            var listener = _listener;
            Task.Run(async () =>
            {
                while (listener.IsListening)
                {
                    HttpListenerContext ctx;
                    try { ctx = await listener.GetContextAsync(); }
                    catch { break; }
                    try { Answer(ctx); }
                    catch { ctx.Response.StatusCode = 500; }
                    try { ctx.Response.Close(); } catch { }
                }
            });
        }

        /// <summary>Stops answering; the state and the request log stay, so Start brings it back.</summary>
        public void Stop()
        {
            var l = _listener;
            _listener = null;
            if (l == null) return;
            l.Stop();
            l.Close();
        }

        public void Dispose() => Stop();

        private void Answer(HttpListenerContext ctx)
        {
            var path = ctx.Request.Url.AbsolutePath.TrimStart('/');
            var headers = ctx.Request.Headers.AllKeys.ToDictionary(k => k, k => ctx.Request.Headers[k]);
            byte[] raw;
            using (var ms = new MemoryStream())
            {
                ctx.Request.InputStream.CopyTo(ms);
                raw = ms.ToArray();
            }
            var key = Key(headers.TryGetValue("X-Nonce", out var n) ? n : "", headers.TryGetValue("X-Location", out var l) ? l : "",
                headers.TryGetValue("X-Client", out var c) ? c : "");
            var text = Encoding.UTF8.GetString(raw);
            var body = PlainBodies.Contains(path) || text.Length == 0 ? text : text.DecryptAesSafe(key) ?? text;
            lock (_sync)
                _requests.Add(new CloudRequest { Path = path, Headers = headers, Body = body, RawBody = raw, Time = DateTime.UtcNow });

            var reply = JsonConvert.SerializeObject(new { code = 0, msg = "", result = Result(path, body) });
            var bytes = Encoding.UTF8.GetBytes(reply.EncryptAes(key));
            ctx.Response.ContentType = "text/plain";
            ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
        }

        private object Result(string path, string body)
        {
            switch (path)
            {
                case "api/v1/location/ping":
                    lock (_sync)
                    {
                        var cmds = _commands.Select(i => new { cmd = i.cmd, @params = i.prms ?? new string[0] }).ToArray();
                        _commands.Clear();
                        return cmds;
                    }
                case "api/v1/location/sync_time":
                    return (int)(DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalSeconds;
                case "api/v2/location/sync_channels":
                    lock (_sync)
                        _channels = JsonConvert.DeserializeAnonymousType(body, new { channels = new string[0] })?.channels ?? new string[0];
                    return null;
                case "api/v2/channels/info":
                    lock (_sync)
                        return _channels.ToDictionary(i => i, i => ChannelPermission);
                case "api/v1/location/info":
                    return UiPassword;
                case "api/v1/location/data":
                    return LocationPermissions;
                case "api/v1/event/types":
                    return EventTypes;
                default:
                    return null;
            }
        }

        private static byte[] Key(string nonce, string location, string client)
        {
            using (var md5 = MD5.Create())
                return md5.ComputeHash(Encoding.ASCII.GetBytes(nonce + location + client + StaticAesKey));
        }
    }
}
