/*
 * A mutable, serializable counterpart of LightLicense with the same four fields, which
 * LightLicenseEx.Convert copies in both directions.
 */
using System;

namespace ValvoNia.Interfaces.Types
{
    [Serializable]
    public class LightLicenseData
    {
        public string Id { get; set; }
        public string Email { get; set; }
        public string UserName { get; set; }
        public LicenseLightStates LicenseLightState { get; set; }
    }
}
