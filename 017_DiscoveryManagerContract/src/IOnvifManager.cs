/*
 * Publishes error and credential-request streams, accepts credentials, and maps address arrays to
 * observable profile lists or stream addresses, reporting stream-lookup failures through a
 * callback.
 */
namespace DiscoveryManagerContract
{
    using System;

    public interface IOnvifManager
    {
        IObservable<string> ObserveErrors { get;}

        IObservable<bool> ObserveCredentialsRequest { get;}

        void SetCredentials(OnvifCredentials creds);

        IObservable<IOnvifProfileModel[]> ObserveProfiles(Uri[] uris, string name, string locat);

        IObservable<IMediaUri> ObserveStreamUri(Uri[] uris, string profileToken, Action<Exception> onErr);
    }
}
