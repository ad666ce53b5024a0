/*
 * Immutable view of the license settings, holding only the license file path.
 */
namespace ValvoNia.Config
{
    public class LicenseConfigModel
    {
        public string LicensePath { get; }

        public LicenseConfigModel(string licensePath)
        {
            LicensePath = licensePath;
        }
    }
}
