/*
 * Handles the invalid state, which is reached after an InvalidToken reply. It only logs, and it
 * returns a stream that never produces a next state.
 */
using System;
using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;
using UtilsCommon;
using Loggers;
using Ixnotro.Communication.Core.Models;
using Ixnotro.Communication.Core.Services;

namespace Ixnotro.Communication.Rest.Location.States
{
    internal class InvalidWorker : LocationWorker
    {
        public override IObservable<LocationState> Run(
            System.Reactive.Concurrency.IScheduler outCtx,
            LocationData locationData,
            HttpModel model,
            IServiceNotificationService notificationService)
        {
            "Invalid worker run".LogDebug1();

            // Completing empty means the state machine's Take(1) subscriber never calls Switch.
            // The machine therefore stays in InvalidState until SwitchToSyncChannels or
            // SwitchStart moves it.
            return Observable.Empty<LocationState>();
        }
    }
}
