namespace Ixnotro.Core.Interfaces.Permissions
{
    /// <summary>
    /// Single-bit flags combined with bitwise OR; DEFAULT is ScheduledRecording alone, 1 &lt;&lt;
    /// 25 = 33554432.
    /// </summary>
    public enum PermissionFlags : int
    {
        DEFAULT = ScheduledRecording,
        
        RecentEvents = 1 << 30,
        Database = 1 << 29,
        ScheduledRecording = 1 << 25,
        EventsRecording = 1 << 24,
    }

    /// <summary>
    /// Single-bit flags tested by bitwise AND against the uint sent through
    /// ObserveLocationPermissions.
    /// </summary>
    public enum LocationPermissionFlags : int
    {
        RecordingSettings = 1 << 30,
        ChannelsManagement = 1 << 29,
        ProfileSettings = 1 << 28,
        SnapshotsSettings = 1 << 27,
        HeatmapSettings = 1 << 26,
        PlaybackSettings = 1 << 25,
        CommonSettingsStorage = 1 << 23,
        CommonSettingsDecoding = 1 << 22,
    }
}
