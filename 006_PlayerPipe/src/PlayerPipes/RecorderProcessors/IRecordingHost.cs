/*
 * Contract exposing a stream of RecordingStatusModel values to observers.
 */
using System;
using Ixnotro.Common.Models;
using Ixnotro.Common.Types;

namespace Player.Pipe.PlayerPipes.RecorderProcessors
{
  public interface IRecordingHost
  {
    IObservable<RecordingStatusModel> ObserveRecordingState { get; }
  }
}
