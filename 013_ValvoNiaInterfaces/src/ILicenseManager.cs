/*
 * Declares a license manager that exposes the license state as a stream and takes requests to
 * initialise, activate and remove the license.
 */
using System;
using ValvoNia.Interfaces.Types;

namespace ValvoNia.Interfaces
{
    public interface ILicenseManager
    {
        IObservable<LightLicense> ObserveLicenseState { get; }

        void RequestInit();

        void Activate(ActivateData model);
        void RemoveLicense();
    }
}
