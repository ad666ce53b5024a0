/*
 * Wraps a license path in a nested Config object and builds instances from one path.
 */
namespace ValvoNia.Config
{
    public class LicenseConfig
    {
        public Config Conf0 { get; set; }
        
        /// <summary>
        /// Throws NullReferenceException when conf is null; otherwise returns Conf0 as is, which
        /// may be null.
        /// </summary>
        internal static Config GetValid(LicenseConfig conf) => conf.Conf0;

        public static LicenseConfig Create(string path) => new LicenseConfig
        {
            Conf0 = new Config
            {
                LicensePath = path,
            },
        };

        public class Config
        {
            public string LicensePath { get; set; }
        }
    }
}
