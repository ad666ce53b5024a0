/*
 * An ONVIF manager that does nothing: every stream completes at once with no values, whatever the
 * arguments, and credentials are ignored. Subscribers get an empty result instead of an error.
 */
using DiscoveryManagerContract;
using System;
using System.Reactive.Linq;

namespace DiscoveryManagerProxy
{
    public class StubOnvif : IOnvifManager
    {
        public IObservable<string> ObserveErrors => Observable.Empty<string>();

        public IObservable<bool> ObserveCredentialsRequest => Observable.Empty<bool>();

        public IObservable<IOnvifProfileModel[]> ObserveProfiles(Uri[] uris, string name, string locat)
        {
            return Observable.Empty<IOnvifProfileModel[]>();
        }

        /// <summary>
        /// onErr is never called, because the empty sequence never raises an error.
        /// </summary>
        public IObservable<IMediaUri> ObserveStreamUri(Uri[] uris, string profileToken, Action<Exception> onErr)
        {
            return Observable.Empty<IMediaUri>();
        }

        public void SetCredentials(OnvifCredentials creds)
        {
        }
    }
}
