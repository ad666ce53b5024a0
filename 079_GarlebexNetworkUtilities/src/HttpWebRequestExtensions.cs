/*
 * Awaits an HttpWebRequest response while letting a CancellationToken abort the request.
 * Cancellation calls Abort, and the WebException that follows is rethrown as
 * OperationCanceledException. Other WebExceptions pass through unchanged.
 */
using System;
using System.Net;
using System.Threading;
using System.Threading.Tasks;

namespace Garlebex.NetworkUtilities
{
    public static class HttpWebRequestExtensions
    {
        public static async Task<HttpWebResponse> GetResponseAsync(this HttpWebRequest request, CancellationToken ct)
        {
            using (ct.Register(request.Abort, false))
            {
                try
                {
                    var resp = await request.GetResponseAsync();

                    // Covers a cancel that lands after the response has arrived, so callers see
                    // cancellation either way.
                    ct.ThrowIfCancellationRequested();

                    return (HttpWebResponse) resp;
                }
                catch (WebException ex)
                {
                    if (ct.IsCancellationRequested)
                    {
                        throw new OperationCanceledException(ex.Message, ex, ct);
                    }
                    throw;
                }
            }
        }
    }
}
