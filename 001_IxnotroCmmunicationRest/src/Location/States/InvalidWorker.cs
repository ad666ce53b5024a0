/*
 * Worker for the invalid location state. It logs a debug message and returns an empty sequence, so
 * it completes at once without emitting a next state or sending any request.
 */
using System;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using Loggers;
using UtilsDisposables;

namespace Ixnotro.Cmmunication.Rest.Location.States
{
    internal class InvalidWorker : LocationWorker
    {
        public override IObservable<LocationState> Run(IScheduler insideCtx, LocationData locationData,
            Ixnotro.Communication.Models.HttpModel model, Ixnotro.Communication.Services.IServiceNotificationService notificationService)
        {
            LoggerEx.LogDebug1("Invalid worker run");
            return Observable.Empty<LocationState>();
        }
    }
}
