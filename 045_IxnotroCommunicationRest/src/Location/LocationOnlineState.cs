/*
 * Turns a ping stream into an online flag, judged over 10-second windows.
 */
using System;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using Loggers;
using UtilsCommon;
using UtilsDisposables;

namespace Ixnotro.Communication.Rest.Location
{
    public class LocationOnlineState : IDisposable
    {
        public IObservable<bool> ObserveOnline { get; }

        public LocationOnlineState(IObservable<Unit> obsPing)
        {
            // A window with at least one ping yields true and an empty window yields false. Share
            // lets every subscriber use one buffering subscription.
            ObserveOnline = obsPing
                .Buffer(TimeSpan.FromSeconds(10))
                .Select(i => i.Count() != 0, e => LoggerEx.Log(e))
                .Share();
        }

        public void Dispose()
        {
        }
    }
}
