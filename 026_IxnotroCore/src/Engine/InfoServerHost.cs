/*
 * Wraps a ServiceIpcInfoServer built for a scheduler and id, re-exposing its incoming streams as
 * plain values and passing the outgoing Send calls to it unchanged. Incoming streams are unwrapped
 * from their Value1 field and passed through ReplayShare. Ask-change notices are also held back
 * until the server's ready stream has emitted. Disposing the wrapper releases the server through
 * the tracked disposables.
 */
using System;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using Ixnotro.Common.Types;
using Ixnotro.Common.Utils;
using Ixnotro.Player.IPC;
using Ixnotro.Service.IPC;
using Loggers;
using UtilsCommon;
using UtilsDisposables;

namespace Ixnotro.Core.Engine
{
    public class InfoServerHost : IDisposable
    {
        private ServiceIpcInfoServer _ipcHost;

        public IObservable<bool> ObserveAskChanges { get; }

        public IObservable<Common.Models.InfoSettingsRequest> ObserveInfoRequestSettings { get; }
        public IObservable<bool> ObserveAskPermissions { get; }
        public IObservable<bool> ObserveReady { get; }

        private readonly CompositeTrack _disposables = new CompositeTrack();

        public InfoServerHost(IScheduler ctx, string id)
        {
            // The server is registered in _disposables so that Dispose tears it down.
            _ipcHost = _disposables.AddNew<ServiceIpcInfoServer>(new ServiceIpcInfoServer(ctx, id));
            ObserveReady = _ipcHost.ObserveReady.ReplayShare();
            // CombineLatest emits nothing until ready has produced a value, then re-sends the
            // latest ask-change each time ready emits again; the ready value itself is discarded.
            ObserveAskChanges = _ipcHost.ObserveAskChanges
                .CombineLatest(ObserveReady, (a, _) =>
                    a).Select(i => i.Value1).ReplayShare();

            ObserveInfoRequestSettings = _ipcHost.ObserveInfoRequestSettings.Select(i => i.Value1)
                .ReplayShare();

            ObserveAskPermissions = _ipcHost.ObserveAskPermissions.Select(i => i.Value1)
                .ReplayShare();
        }

        public void SendCollectionInoChanged(Service.Contract.ChannelStateInf[] value1)
        {
            _ipcHost.SendCollectionInoChanged(value1);
        }

        public void SendInfoLocationPermissions(uint value1)
        {
            _ipcHost.SendInfoLocationPermissions(value1);
        }

        public void SendIsUiPassword(bool value1)
        {
            _ipcHost.SendIsUiPassword(value1);
        }

        public void SendInfoPing(bool value1)
        {
            _ipcHost.SendInfoPing(value1);
        }

        public void SendInfoIsOnline(bool value1)
        {
            _ipcHost.SendInfoIsOnline(value1);
        }

        public void Dispose()
        {
            _disposables.Dispose();
        }
    }
}
