/*
 * Exposes a notification service to local callers by talking to it over IPC. Notification arrays
 * pushed by the IPC client are moved onto a dedicated event loop thread, arrays whose payload is
 * null are dropped, and the rest are republished through a replay subject. Requests for initial
 * info and removals go straight out through the same client.
 */
using Loggers;
using NotificationService.Contract;
using NotifyService.IPC;
using System;
using System.Linq;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Runtime.CompilerServices;
using UtilsCommon;
using UtilsDisposables;
using UtilsIPC;

namespace NotificationService.Proxy
{
    public class NotifyServiceProxy : DisposableBase, INotificationService
    {
        public IObservable<NotifyModel[]> ObserveNotifications => _subjNotifications;

        private readonly CompositeTrack _disposables = new CompositeTrack();
        private readonly NotifyIPCClient _ipcClient;
        private readonly IScheduler _ctx;
        /// <summary>
        /// Replays only the most recent array, so a late subscriber at once receives the current
        /// list.
        /// </summary>
        private readonly ISubject<NotifyModel[]> _subjNotifications = new ReplaySubject<NotifyModel[]>(1);

        public NotifyServiceProxy(int brandId)
        {
            _ctx = new EventLoopScheduler();
            // The client is tracked in _disposables, so disposing the proxy also tears down the
            // IPC link.
            _ipcClient = _disposables.AddNew(new NotifyIPCClient(_ctx,brandId.ToString()));
            _ipcClient.ObserveServiceNotifications
                .ObserveOnSafe(_ctx)
                .Where(i => i.Value1 != null)
                .Subscribe
                (
                    it =>
                    {
                        _subjNotifications.OnNext(it.Value1);
                    },
                    e =>
                    {
                        e.Log();
                    },
                    _disposables);
        }
        protected override void Dispose(bool disposing)
        {
            // Only explicit disposal releases tracked resources; the finalizer path does nothing.
            if (!disposing) return;
            _disposables.Dispose();
        }

        public void AddNotification(NotifyModel model, [CallerMemberName] string Caller = "")
        {
            
        }

        public void RequestInitialInto()
        {
            _ipcClient.SendRequestInitialInfo(true);
        }

        public void RemoveNotification(Id<NotifyModel> id, [CallerMemberName] string Caller = "", int ln = 0)
        {
            _ipcClient.SendRemoveNotification(id.Value);
        }
    }
}
