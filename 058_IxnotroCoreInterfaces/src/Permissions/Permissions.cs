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

        // Older names of the same bits that the panels and the player still use. The six channel
        // menu entries (settings, recording, snapshots, calibration, heatmap, analytics profiles)
        // are the six bits LocationPermissionConverter reads; Settings is bit 25, the level a
        // paid channel's permission exceeds.
        Settings = PlaybackSettings,
        Recording = RecordingSettings,
        Statistics = SnapshotsSettings,
        Calibration = ChannelsManagement,
        Observing = HeatmapSettings,
        Computing = ProfileSettings,
        ChannelSettings = Settings,
        Snapshots = Statistics,
        HeatMap = Observing,
        AnalyticsProfiles = Computing,
        Setting = Settings,
        Record = Recording,
        SnapShot = Statistics,
        Heatmap = Observing,
        AnalyticsProfile = Computing,
        // The player reads the same six bits from the raw mask under these names.
        Latitude = ChannelsManagement,
        Longitude = ProfileSettings,
        District = SnapshotsSettings,
        City = HeatmapSettings,
        Street = RecordingSettings,
        BuildingNumber = PlaybackSettings,
        // Adding cameras (devices panel) goes with channel management.
        ALLOW_DISABLE_VCVR_USE = ChannelsManagement,
        // Main-window panels, tested on the raw mask; recent events use bit 30 as on a channel.
        ALLOW_RECENT_EVENTS_PANEL = 1 << 30,
        ALLOW_FULL_VIDEO_PANEL = CommonSettingsStorage,
        // Global settings pages and notification shortcuts.
        StorageSettings = CommonSettingsStorage,
        LoadRecorderSettings = CommonSettingsDecoding,
        ViewSettings = RecordingSettings,
        WrongPresetAi = ProfileSettings,
    }
}
