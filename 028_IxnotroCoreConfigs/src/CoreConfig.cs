/*
 * Holds the global core settings in XML form (CoreConfig) and in model form (CoreConfigModel), and
 * converts between them and into GlobalConfigIpc. Two numbers, Pass and Perm, are stored as
 * encrypted text. On save, each is prefixed with SEED and encrypted; on load, it is decrypted,
 * stripped of that prefix and parsed. Two flags are stored inverted, so the XML's
 * SkipHardwareDecoding and ImperialUnits become UseHardwareDecoding and UseMetricUnits.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using Ixnotro.Common.Configs;
using Ixnotro.Common.Types;
using Ixnotro.Common.Utils;
using Loggers;
using UtilsCommon;

namespace Ixnotro.Core.Configs
{
   
    [XmlRoot(Namespace = "http://vendor.example/ixnotro/s60development-3.3.8-sp/Core.Config.Xml")]
    public class CoreConfig
    {
        /// <summary>
        /// Prefixed to each number before encryption; reading back depends only on its length.
        /// </summary>
        public static readonly string SEED = "0123456789";

        public CoreConfig()
        {
           
        }


        [XmlElement("Config0")] 
        public Config Conf0 { set; get; } = null!;

        internal static Config GetValid(CoreConfig conf)
        {
            return conf.Conf0;
        }
        
        public static CoreConfig Create( string locationName, DateTime initialTime, string version, string info, string data, bool skipHardware, bool useImperial)
        {
            return new CoreConfig
            {
                Conf0 = new Config
                {
                    LocationName = locationName, InitialTime = initialTime, Version = version, Data = data, Info = info,
                    SkipHardwareDecoding = skipHardware, ImperialUnits = useImperial
                }
            };
        }


        public class Config
        {
            public string LocationName { get; set; } = null!;

            
            /// <summary>
            /// Stored under the element name InfoC and holds the encrypted Pass value; the
            /// initializer is what remains when the element is absent.
            /// </summary>
            [XmlElement("InfoC")] 
            public string? Info { get; set; } = "pGGCqwc4wmnBpnG26J5wsD3Fefwtcu1eXK+u/DjRAWY=";
            
            /// <summary>
            /// Stored as DataC and holds the encrypted Perm value, with the same default rule as
            /// Info.
            /// </summary>
            [XmlElement("DataC")] 
            public string? Data { get; set; } = "xU8BnobzbzqNpbEFdHWE1wTDsGwSHopl4pGA4J/AVR70fv/0DBLId+/IZNpE2G/h";

            public string? Version { get; set; } = null!;

            public DateTime InitialTime { get; set; }

            public bool SkipHardwareDecoding { get; set; }
            public bool ImperialUnits { get; set; }
        }
    }
    public class CoreConfigModel
    {
        
        public DateTime InitialTime { get;}

        public string Version { get; }

        public uint Pass { get; }

        public uint Perm { get; }

        public bool UseHardwareDecoding { get; }
        public bool UseMetricUnits { get; }
        public string LocationName { get; }


        public CoreConfigModel(string locationName, DateTime time, string version, uint pass, uint perm, bool useHardwareDecoding, bool useMetric)
        {
            Perm = perm;
            Pass = pass;
            InitialTime = time;
            Version = version;
            UseHardwareDecoding = useHardwareDecoding;
            UseMetricUnits = useMetric;
            LocationName = locationName;

        }

       

      
    }

    public static class CoreConfigEx
    {
        /// <summary>
        /// Copies every model field into the IPC type in constructor order.
        /// </summary>
        public static GlobalConfigIpc ConvertIpc(this CoreConfigModel dev)
        {
            return new GlobalConfigIpc(dev.LocationName, dev.InitialTime, dev.Version, dev.Pass, dev.Perm, dev.UseHardwareDecoding, dev.UseMetricUnits);
        }

        /// <summary>
        /// pass and perm start at 0 and stay 0 when the text is null, when decryption throws (the
        /// exception is logged) or when the rest fails to parse, because uint.TryParse writes 0 on
        /// failure. For example, Pass 42 is saved as SEED followed by "42"; reading skips
        /// SEED.Length characters and parses "42" back to 42.
        /// </summary>
        internal static CoreConfigModel Convert(this CoreConfig dev)
        {
            uint pass = 0, perm = 0;
            var conf = CoreConfig.GetValid(dev);
            try
            {
                var passD = (conf.Info?.DecryptAes() ?? "");
                uint.TryParse(new string(passD.Skip(CoreConfig.SEED.Length).ToArray()), out pass);
            }
            catch (Exception e)
            {
                e.Log();

            }

            try
            {
                var permD = (conf.Data?.DecryptAes() ?? "");
                uint.TryParse(new string(permD.Skip(CoreConfig.SEED.Length).ToArray()), out perm);
            }
            catch (Exception e)
            {
                e.Log();

            }

            return new CoreConfigModel(conf.LocationName,conf.InitialTime, conf.Version,
               pass, perm, !conf.SkipHardwareDecoding, !conf.ImperialUnits);
        }

        /// <summary>
        /// periodD carries Pass and permD carries Perm; both flags are negated back into the XML's
        /// Skip and Imperial form.
        /// </summary>
        internal static CoreConfig Convert(this CoreConfigModel dev)
        {
            var periodD = $"{CoreConfig.SEED}{dev.Pass}".EncryptAes();
            var permD = $"{CoreConfig.SEED}{dev.Perm}".EncryptAes();
            
            var res = CoreConfig.Create(dev.LocationName, dev.InitialTime, dev.Version, periodD, permD, !dev.UseHardwareDecoding, !dev.UseMetricUnits);
            return res;
        }
    }
}
