using System;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Garlebex.NetworkUtilities
{
    public static class NetworkBrowserDiscovery
    {
        #if !(NETFX_CORE || PORTABLE)

        public static IObservable<NetworkDeviceInfo> Discover()
        {
            return Observable.Create<NetworkDeviceInfo>(async (obs, ct) => await SubscribeAsync(obs, ct));
        }

        private static async Task SubscribeAsync(IObserver<NetworkDeviceInfo> observer, CancellationToken ct)
        {
            await Task.Run(() => Subscribe(observer, ct), ct);           
        }

        private static void Subscribe(IObserver<NetworkDeviceInfo> observer, CancellationToken ct)
        {
            try
            {
                var nb = new NetworkBrowser();
                var computers = nb.GetNetworkComputers();
                foreach (var it in computers)
                {
                    if (ct.IsCancellationRequested)
                    {
                        break;
                    }

                    var hostName = it.Trim('\\');
                    IPHostEntry hent;
                    try
                    {
                        hent = Dns.GetHostEntry(hostName);
                    }
                    catch (SocketException resolveEx)
                    {
                        Trace.TraceError(resolveEx.ToString());
                        continue;
                    }
                    foreach (var p in hent.AddressList.Where(p => p.AddressFamily == AddressFamily.InterNetwork))
                    {
                        var device = NetworkDeviceInfo.From(p, hostName);
                        observer.OnNext(device);
                    }
                }
                observer.OnCompleted();
            }
            catch (System.Exception ex)
            {
                Trace.TraceError(ex.ToString());
                observer.OnError(ex);
            }
        }
        #endif
    }
}
