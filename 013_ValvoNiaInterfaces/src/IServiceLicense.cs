/*
 * Declares a narrower license service that streams the license state and removes the license.
 */
using System;
using ValvoNia.Interfaces.Types;

namespace ValvoNia.Interfaces
{
    public interface IServiceLicense
    {
        IObservable<LightLicense> ObserveLicenseState { get; }
        void RemoveLicense();
    }
}
