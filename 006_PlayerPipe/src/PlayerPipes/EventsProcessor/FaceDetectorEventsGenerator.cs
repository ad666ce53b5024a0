/*
 * Face-detection variant of the AI profile events generator: it passes both input streams to the
 * base class, sets the timeout to 11, logs a debug marker and creates face candidates by number.
 */
using System;

namespace Player.Pipe.PlayerPipes.EventsProcessor
{
    class FaceDetectorEventsGenerator : AiProfileEventsGenerator
    {
        public FaceDetectorEventsGenerator(IObservable<Ixnotro.Common.Models.EventModelsCollection> observeEvents, IObservable<VAnalytics.Types.VAMetadata> obsMetadata)
            : base(observeEvents, obsMetadata)
        {
            _timeout = 11;
            Loggers.LoggerEx.LogDebug1(Environment.NewLine + "FaceDetection");
        }

        protected override ObjectCandidate ObjectCandidateCtor(int num) =>
            new ObjectCandidateFace(num);
    }
}
