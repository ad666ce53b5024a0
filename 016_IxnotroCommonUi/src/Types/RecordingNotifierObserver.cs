/*
 * Maps each recording status to the indicator state to show, checking the cases in order. Disabled
 * gives None, Permanent gives Permanent, and OnSchedule picks the scheduler on or off state from
 * ConditionsMet. Any other status goes by HasScheduler: for example, HasScheduler true with
 * ConditionsMet false gives OnEventOff, and without a scheduler the result is always OnEvent,
 * whatever ConditionsMet holds.
 */
using System;
using Ixnotro.Common.Types;
using Loggers;
using UtilsDisposables;

namespace Ixnotro.Common.Ui.Types
{
  public static class RecordingNotifierObserver
  {
    public static IObservable<RecordingNotifyStates> ObserveRecordingNotify(IObservable<RecordingStatusModel> obsState)
    {
      // The Select used here also takes e => e.Log() as a second lambda.
      return obsState.Select(i =>
      {
        // Disabled recording shows no indicator.
        if (i.Status == ERecordingStatuses.Disabled)
          return RecordingNotifyStates.None;

        if (i.Status == ERecordingStatuses.Permanent)
          return RecordingNotifyStates.Permanent;

        if (i.Status == ERecordingStatuses.OnSchedule)
          return i.ConditionsMet ? RecordingNotifyStates.SchedulerRecordOn : RecordingNotifyStates.SchedulerRecordOff;
        if (i.HasScheduler)
          return i.ConditionsMet ? RecordingNotifyStates.OnEventOn : RecordingNotifyStates.OnEventOff;
        return RecordingNotifyStates.OnEvent;
      }, e => e.Log());
    }
  }
}
