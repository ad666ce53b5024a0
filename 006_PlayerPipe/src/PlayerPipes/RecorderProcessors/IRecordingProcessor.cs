/*
 * Frame processor that is also disposable and exposes streams of recorded event collections,
 * recording status, and string values for new and completed recordings.
 */
using System;
using Ixnotro.Common.Models;
using Ixnotro.Common.Types;
using Player.Playback;

namespace Player.Pipe.PlayerPipes.RecorderProcessors
{
  interface IRecordingProcessor : IFrameProcessor, IDisposable
  {
    IObservable<EventModelsCollection> ObserveRecordedEvents { get; }
    IObservable<RecordingStatusModel> ObserveRecordingState { get; }
    IObservable<string> ObserveNewRecording { get; }
    IObservable<string> ObserveRecordingDone { get; }
  }
}
