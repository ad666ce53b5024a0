/*
 * Contract that maps an event collection through a snapshot step, accepts snapshot requests, and
 * streams byte arrays.
 */
using System;
using Ixnotro.Common.Models;

namespace Player.Pipe.PlayerPipes.SnapshotProcessors
{
  interface ISnapshotModule
  {
    EventModelsCollection TakeSnapshot(EventModelsCollection evnts);
    void RequestSnapshot();
    IObservable<byte[]> ObserveSnapshot { get; }
  }
}
