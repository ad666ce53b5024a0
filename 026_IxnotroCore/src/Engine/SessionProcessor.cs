using System;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.ServiceProcess;
using Loggers;
using UtilsCommon;
using UtilsDisposables;

namespace Ixnotro.Core.Engine
{
    /// <summary>
    /// Runs an action on the given scheduler each time the service sees the given session change,
    /// for example a log-on, after which the player must run again in the new user session.
    /// </summary>
    internal class SessionProcessor : DisposableBase
    {
        private readonly CompositeTrack _disposables = new CompositeTrack();

        public SessionProcessor(IScheduler ctx, IObservable<SessionChangeReason> obsSessions, Action action,
            SessionChangeReason reason)
        {
            obsSessions
                .Where(i => i == reason)
                .ObserveOnSafe(ctx)
                .Subscribe(i =>
                {
                    LoggerEx.Log($"Session change {i}: restart the player");
                    action();
                }, e => LoggerEx.Log(e), _disposables);
        }

        protected override void Dispose(bool disposing)
        {
            if (!disposing)
                return;

            _disposables.Dispose();
        }
    }
}
