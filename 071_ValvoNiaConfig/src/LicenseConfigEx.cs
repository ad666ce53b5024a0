/*
 * Maps between the stored LicenseConfig and the immutable LicenseConfigModel, carrying only the
 * license path each way.
 */
namespace ValvoNia.Config
{
    internal static class LicenseConfigEx
    {
        internal static LicenseConfigModel Convert(this LicenseConfig dev) =>
            new LicenseConfigModel(LicenseConfig.GetValid(dev).LicensePath);
        
        internal static LicenseConfig Convert(this LicenseConfigModel dev) => 
            LicenseConfig.Create(dev.LicensePath);
    }
}
