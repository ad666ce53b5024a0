using System;
using System.Net;
using System.Net.NetworkInformation;
using System.Reactive;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;
using UtilsDisposables;

namespace Garlebex.NetworkUtilities
{
    public static class PingDiscovery
    {
        #if !(NETFX_CORE || PORTABLE)

        public static IObservable<IPAddress> Discover(IPAddress[] addresses)
        {
            return Observable.Create<IPAddress>(async (obs, ct) => await SubscribeAsync(addresses, obs, ct));
        }

        private static async Task SubscribeAsync(IPAddress[] addresses, IObserver<IPAddress> observer, CancellationToken ct)
        {
            await Task.Run(() => Subscribe(addresses, observer, ct), ct);
        }

        private static void Subscribe(IPAddress[] addresses, IObserver<IPAddress> observer, CancellationToken ct)
        {
            try
            {
                observer = Observer.Synchronize(observer);
                Parallel.ForEach(addresses, new ParallelOptions{CancellationToken = ct, TaskScheduler = TaskScheduler.Default}, () => new Ping(),
                  (addr, state, ping) =>
                  {
                      try
                      {
                          var reply = ping.Send(addr, 3000);

                          if (reply != null && reply.Status == IPStatus.Success)
                          {
                              observer.OnNext(addr);
                          }
                      }
                      catch (Exception e)
                      {
                          System.Diagnostics.Trace.TraceError(e.ToString());
                      }
                      return ping;
                  }, 
                  ping => ping.Dispose(e => Console.WriteLine(e.ToString())));

                observer.OnCompleted();
            }
            catch (Exception ex)
            {
                observer.OnError(ex);
            }
        }
        #endif
    }
}
