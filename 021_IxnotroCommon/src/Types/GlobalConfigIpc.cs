using System;

namespace Ixnotro.Common.Types
{
    [Serializable]
    public class GlobalConfigIpc
    {
        public string LocationName { get; set; }
        public DateTime InitialTime { get; set; }
        public string Version { get; set; }
        public uint Pass { get; set; }
        public uint Perm { get; set; }
        public bool UseHardwareDecoding { get; set; }
        public bool UseMetricUnits { get; set; }

        public GlobalConfigIpc(string locationName, DateTime initTime, string version, uint pass, uint perm, bool usehw, bool useMetric)
        {
            LocationName = locationName;
            InitialTime = initTime;
            Version = version;
            Pass = pass;
            Perm = perm;
            UseHardwareDecoding = usehw;
            UseMetricUnits = useMetric;
        }

        public GlobalConfigIpc(GlobalConfigIpc conf)
        {
            LocationName = conf.LocationName;
            InitialTime = conf.InitialTime;
            Version = conf.Version;
            Pass = conf.Pass;
            Perm = conf.Perm;
            UseHardwareDecoding = conf.UseHardwareDecoding;
            UseMetricUnits = conf.UseMetricUnits;
        }

        public GlobalConfigIpc()
        {
            
        }
    }
}
