/*
 * Concrete AI profile generator that gives the base class plain ObjectCandidate instances, built
 * from the object number, whenever metadata adds an object.
 */
using System;
using VAnalytics.Types;
using Ixnotro.Common.Models;

namespace Player.Pipe.PlayerPipes.EventsProcessor
{
    internal class CommonAiProfileEventsGenerator : AiProfileEventsGenerator
    {
        public CommonAiProfileEventsGenerator(IObservable<EventModelsCollection> observeEvents, IObservable<VAMetadata> obsMetadata) : base(observeEvents, obsMetadata)
        {
        }

        protected override ObjectCandidate ObjectCandidateCtor(int num)
        {
            return new ObjectCandidate(num);
        }
    }

}
