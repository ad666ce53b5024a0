/*
 * Pass-through generator: Run returns the incoming event stream unchanged and ignores the metadata
 * stream, adding no scheduling, buffering or subscriptions of its own.
 */
using System;
using Ixnotro.Common.Models;
using Ixnotro.Common.Types;
using Loggers;
using UtilsDisposables;
using VAnalytics.Types;

namespace Player.Pipe.PlayerPipes.EventsProcessor
{
    internal class CommonEvents : EventsGenerator
    {
        public CommonEvents(IObservable<EventModelsCollection> observeEvents, IObservable<VAMetadata> obsMetadata) : base(observeEvents, obsMetadata)
        {
        }

        public override IObservable<EventModelsCollection> Run()
        {
            return _observeEvents;
        }
    }
}
