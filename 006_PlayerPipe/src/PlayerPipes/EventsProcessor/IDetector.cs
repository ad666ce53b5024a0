/*
 * Contract that builds an EventModelsCollection from events and EventDataInfo, tests a nullable
 * Guid, and takes reset calls.
 */
using Ixnotro.Common.Models;
using System;

namespace Player.Pipe.PlayerPipes.EventsProcessor
{
  public interface IDetector
  {
    EventModelsCollection Generate(EventModel[] evnt, EventDataInfo dataInf);
    bool Belongs(Guid? guid);
    void ObjectDissapear(int num);
    void SceneReset();
  }
}
