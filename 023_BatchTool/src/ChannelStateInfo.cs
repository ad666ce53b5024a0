/*
 * Holds an immutable snapshot of one channel's settings. The full constructor fills every setting
 * and leaves Id null. The id-only constructor marks a channel that could not be read: it sets
 * IsError and leaves the other values at their defaults (null, false, 0).
 */
namespace BatchTool
{
    public class ChannelStateInfo
    {
        public ChannelStateInfo(string name, bool disabled, bool useHardware, int skipVideoFrames, int skipAnalyticsFranes, int noSignalTimeout)
        {
            Name = name;
            Disabled = disabled;
            UseHardware = useHardware;
            SkipVideoFrames = skipVideoFrames;
            SkipAnalyticsFranes = skipAnalyticsFranes;
            NoSignalTimeout = noSignalTimeout;
        }

        public ChannelStateInfo(string id)
        {
            Id = id;
            IsError = true;
        }
        public bool IsError { get; }
        public string Name { get; }
        public bool Disabled { get; }
        public bool UseHardware { get; }
        public int SkipVideoFrames { get; }
        public int SkipAnalyticsFranes { get; }
        public int NoSignalTimeout { get; }
        public string Id { get; }
    }
}
