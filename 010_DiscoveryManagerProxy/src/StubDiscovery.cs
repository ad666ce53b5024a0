/*
 * A discovery manager that does nothing: its device stream completes at once with no values, and
 * Refresh and Dispose have no effect.
 */
using DiscoveryManagerContract;
using System;
using System.Reactive.Linq;

namespace DiscoveryManagerProxy
{
    public class StubDiscovery : IDiscoveryManager
    {
        public IObservable<IOnvifNode[]> ObserveDevices => Observable.Empty<IOnvifNode[]>();

        public void Dispose()
        {
        }

        public void Refresh()
        {
        }
    }
}
