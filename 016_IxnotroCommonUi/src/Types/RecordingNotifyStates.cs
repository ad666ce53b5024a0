namespace Ixnotro.Common.Ui.Types
{
  /// <summary>
  /// The recording indicator of a channel, as RecordingNotifierObserver maps it from the
  /// recording status.
  /// </summary>
  public enum RecordingNotifyStates
  {
    None,
    Permanent,
    SchedulerRecordOn,
    SchedulerRecordOff,
    OnEvent,
    OnEventOn,
    OnEventOff,
    Error
  }
}
