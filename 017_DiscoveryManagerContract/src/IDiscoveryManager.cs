/*
 * Disposable source publishing arrays of discovered nodes, with a parameterless refresh trigger.
 */
namespace DiscoveryManagerContract
{
    using System;

    public interface IDiscoveryManager : IDisposable
    {
        IObservable<IOnvifNode[]> ObserveDevices { get;}

        void Refresh();
    }
}
