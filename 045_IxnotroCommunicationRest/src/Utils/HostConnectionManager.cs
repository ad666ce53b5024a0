/*
 * Runs a background loop that sends a time-sync message to the base URI once a minute and stores
 * the current UTC time as the last contact whenever an answer comes back. Requests use a 3-second
 * timeout and two fixed headers. Disposing the handle returned by Run cancels the loop.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.ObjectModel;
using System.Reactive.Disposables;
using System.Threading;
using System.Threading.Tasks;
using Ixnotro.Communication.Core.Messages;
using Ixnotro.Communication.Core.Models;
using Ixnotro.Storage.Interfaces.Types;
using Loggers;
using UtilsCommon;
using UtilsDisposables;

namespace Ixnotro.Communication.Rest.Utils
{
    class HostConnectionManager
    {
        private System.Net.Http.HttpClient _httpClient;
        private ReadOnlyDictionary<string, string> _headers;
        private string _baseUri;
        private readonly IConnectionDb _dbMngr;

        public HostConnectionManager(string brandName, string baseUri, IConnectionDb db)
        {
            _httpClient = new System.Net.Http.HttpClient
            {
                Timeout = TimeSpan.FromSeconds(3)
            };
            _headers = new ReadOnlyDictionary<string, string>(new System.Collections.Generic.Dictionary<string, string>
            {
                ["X-Client"] = "universal",
                ["X-Location"] = "universal"
            });
            _baseUri = baseUri;
            _dbMngr = db;
        }

        public IDisposable Run()
        {
            var cts = new CancellationTokenSource();
            var tok = cts.Token;
            // One message instance is built per Run and reused for every send.
            var msg = new MessageSyncTime(_baseUri, _headers);
            Task.Run(async () =>
            {
                while (!tok.IsCancellationRequested)
                {
                    try
                    {
                        // Cancelling during the delay throws, and the catch logs it. The while
                        // condition then ends the loop.
                        await Task.Delay(60000, tok);
                        if(tok.IsCancellationRequested) break;
                        var r = await msg.SendAsync(_httpClient, tok);
                        // Any response code other than Undefined counts as contact, including
                        // error codes. Other failures are logged and the loop keeps going.
                        if (r.Response.Code != ResponseCodes.Undefined)
                        {
                            _dbMngr.StorePing(DateTime.UtcNow);
                        }
                    }
                    catch (Exception e)
                    {
                        LoggerEx.Log(e);
                    }
                }
            }, tok);
            return Disposable.Create(() =>
            {
                LoggerEx.LogDebug1("Connection manager MessageSyncTime cancelled");
                cts.Cancel();
                cts.Dispose();
            });
        }
    }
}
