/*
 * Wraps the brand's IPC info client and exposes its streams. Values are unwrapped from Value1, and
 * stream errors are logged. It also offers three request methods that forward to the client. Most
 * streams are shared through ReplayShare, so late subscribers such as the presenter's gated
 * pipelines still see current state. Disposing the host disposes the client.
 */
using Ixnotro.Common.Models;
using Ixnotro.Service.IPC;
using UtilsDisposables;
using System;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using UtilsIPC;
using UtilsCommon;
using Ixnotro.Service.Contract;
using System.Reactive.Subjects;

namespace Ixnotro.StateInfo
{
    class ServiceHost : IDisposable
    {
        readonly ServiceIpcInfoClient _host;

        public IObservable<ChannelStateInf[]> ObserveCollectionInoChanged { get; }
        public IObservable<uint> ObserveInfoLocationPermissions { get; }
        public IObservable<bool> ObserveIsUiPassword { get; }
        public IObservable<bool> ObserveIsOnline { get; }
        public IObservable<bool> ObserveReady { get; }

        /// <summary>
        /// ctx is the scheduler handed to the IPC client; the presenter passes one bound to the UI
        /// context.
        /// </summary>
        public ServiceHost(IScheduler ctx, string brandName)
        {
            _host = new ServiceIpcInfoClient(ctx, brandName);



            // Unlike the others, this stream is not ReplayShare'd, so each subscriber gets its own
            // subscription to the client's stream.
            ObserveIsUiPassword = _host.ObserveIsUiPassword.Select(i => i.Value1,
                                e => Loggers.LoggerEx.Log(e));

            ObserveCollectionInoChanged = _host.ObserveCollectionInoChanged
                .Select(i => i.Value1,
                e => Loggers.LoggerEx.Log(e)).ReplayShare();

            ObserveInfoLocationPermissions = _host.ObserveInfoLocationPermissions
                .Select(i => i.Value1,
                e => Loggers.LoggerEx.Log(e)).ReplayShare();

            ObserveIsOnline = _host.ObserveInfoIsOnline
                .Select(i => i.Value1,
                e => Loggers.LoggerEx.Log(e)).ReplayShare();

            // Ready values are passed through unwrapped but shared, so a later Take(1) still gets
            // the replayed signal.
            ObserveReady = _host.ObserveReady.ReplayShare(); 
            
        }

        internal void SendInfoRequestSettings(InfoSettingsRequest sett)
        {
            _host.SendInfoRequestSettings(sett);
        }

        internal void SendAskChanges(bool v)
        {
            _host.SendAskChanges(v);
        }

        internal void SendAskPermissions(bool v)
        {
            _host.SendAskPermissions(v);
        }

        public void Dispose()
        {
            _host.Dispose();
        }
    }
}
