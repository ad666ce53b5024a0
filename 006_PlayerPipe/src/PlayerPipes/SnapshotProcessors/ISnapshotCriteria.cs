/*
 * Contract that takes Guid rules and answers a per-event boolean check.
 */
using System;
using Ixnotro.Common.Models;

namespace Player.Pipe.PlayerPipes.SnapshotProcessors
{
  public interface ISnapshotCriteria
  {
    void SetRules(Guid[] guids);
    bool CollectForRecent(EventModel evnt);
  }
}
