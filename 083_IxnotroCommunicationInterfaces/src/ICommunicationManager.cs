using System;
using System.Reactive;
using Ixnotro.Common.Types;
using ValvoNia.Interfaces.Types;

namespace Ixnotro.Communication.Interfaces
{
    /// <summary>
    /// Cloud link of the service: syncs the location and its channels while a licence with an
    /// e-mail is present.
    /// </summary>
    public interface ICommunicationManager
    {
        /// <summary>
        /// One value per ping the cloud answered.
        /// </summary>
        IObservable<Unit> ObservePing { get; }

        IObservable<bool> ObserveIsOnline { get; }

        /// <summary>
        /// Starts the cloud link against baseUri; disposing the result stops it.
        /// </summary>
        IDisposable Run(VersionPlatform version, string baseUri, IObservable<LightLicense> observeLicense);
    }
}
