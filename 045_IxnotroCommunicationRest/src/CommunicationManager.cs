/*
 * Watches the license stream and, whenever the account identity changes, restarts the cloud
 * communication for it. Run builds one LocationManager per call and keeps it for the whole run,
 * while each new license with an email gets a fresh runner made of the location run plus a
 * HostConnectionManager time-sync loop. The runner sits in a serial slot, so a license change
 * drops the previous runner before a new one is set. Ping and online observables are republished
 * through replay subjects, so callers can subscribe before any account appears and later follow
 * the newest source.
 */
using System;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using Ixnotro.Communication.Config;
using Ixnotro.Communication.Core.Messages;
using Ixnotro.Communication.Core.Models;
using Ixnotro.Communication.Core.Services;
using Ixnotro.Communication.Interfaces;
using Ixnotro.Communication.Rest.Location;
using Ixnotro.Communication.Rest.Utils;
using Ixnotro.Common.Types;
using Ixnotro.Common.Utils.HardwareInfo;
using Ixnotro.Core.Interfaces;
using Ixnotro.Storage.Interfaces;
using Ixnotro.Storage.Interfaces.Types;
using ValvoNia.Interfaces.Types;
using Loggers;
using UtilsCommon;
using UtilsDisposables;

namespace Ixnotro.Communication.Rest
{
    public class CommunicationManager : ICommunicationManager
    {
        private readonly IServiceLorvetiaEngine _engine;
        private readonly string _brandName;
        private readonly IStorageServiceProvider _storage;
        private readonly IServiceNotificationService _notificationService;
        private readonly IHardwareInfo _hwinfo;
        private readonly IConnectionDb _connectionDb;

        /// <summary>
        /// ReplaySubject(1) plus Switch hands a late subscriber the most recently published inner
        /// observable and moves every subscriber to each newer one as it arrives.
        /// </summary>
        private readonly ISubject<IObservable<Unit>> _subjPing = new ReplaySubject<IObservable<Unit>>(1);
        private readonly ISubject<IObservable<bool>> _subjIsOnline = new ReplaySubject<IObservable<bool>>(1);

        public IObservable<Unit> ObservePing => _subjPing.Switch();
        public IObservable<bool> ObserveIsOnline => _subjIsOnline.Switch();

        public CommunicationManager(
            IServiceLorvetiaEngine engine,
            string brandName,
            IHardwareInfo hwinfo,
            IStorageServiceProvider storage,
            IConnectionDb connectionDb,
            IServiceNotificationService notificationService)
        {
            _connectionDb = connectionDb;
            _hwinfo = hwinfo;
            _engine = engine;
            _brandName = brandName;
            _storage = storage;
            _notificationService = notificationService;
        }

        public IDisposable Run(
            VersionPlatform version,
            string baseUri,
            IObservable<LightLicense?> observeLicense)
        {
            // Owns everything Run creates; disposing the returned object ends the license
            // subscription, the location manager and the current runner.
            var c = new CompositeTrack();

            var pdisp = c.AddNew(new SerialTrack());
            var locMngr = c.AddNew(new LocationManager(
                version,
                Environment.MachineName,
                _brandName,
                baseUri,
                _hwinfo,
                _engine,
                _notificationService,
                _storage));

            // Scan pairs each license with the one before it, seeded with (null, null). For
            // licenses A, A, B the pairs are (null, A), (A, A) and (A, B), and the Where drops (A,
            // A). A first null gives (null, null), which is also dropped. Changes are handled one
            // second later.
            observeLicense
                .Scan(((LightLicense?) null, (LightLicense?) null), (acc, lic) => (acc.Item2, lic))
                .Where(i => !SameLicenses(i.Item1, i.Item2))
                .Delay(TimeSpan.FromSeconds(1))
                .Subscribe(lic =>
                {
                    LoggerEx.LogDebug1($"Comminucation state changed. is logged: {lic.Item2?.Logged ?? false}");

                    // Clears the slot before any new runner is assigned, so a license without an
                    // email leaves nothing running.
                    pdisp.Disposable = null;

                    if (lic.Item2?.Email != null)
                    {
                        // Runs with the account: stores the time of each answered time sync as the
                        // last contact.
                        var hostConnection = new HostConnectionManager(_brandName, baseUri, _connectionDb);

                        var crunner = new CompositeTrack();
                        pdisp.Disposable = crunner;
                        crunner.Add(locMngr.Run(lic.Item2));
                        crunner.Add(hostConnection.Run());

                        // Both subjects are fed from the same locMngr each time, so subscribers
                        // always end up on that manager's streams.
                        _subjPing.OnNext(locMngr.ObservePing);
                        _subjIsOnline.OnNext(locMngr.ObserveIsOnline);
                    }
                    else
                    {
                        LoggerEx.Log("No account");
                    }
                }, e => LoggerEx.Log(e), c);

            return c;
        }

        /// <summary>
        /// Two licenses count as the same when both are null, or when both are present with equal
        /// Key and Email. A null on only one side counts as a change.
        /// </summary>
        private bool SameLicenses(LightLicense? prev, LightLicense? cur)
        {
            LoggerEx.LogDebug1("Check licenses equal");
                
            if (prev == null && cur == null)
            {
                LoggerEx.LogDebug1("prev == null && cur == null");
                return true;
            }

            if (prev == null)
            {
                LoggerEx.LogDebug1("rev == null");
                return false;
            }
                
            if (cur == null)
            {
                LoggerEx.LogDebug1("cur == null");
                return false;
            }

            var ret = prev.Key == cur.Key && prev.Email == cur.Email;

            LoggerEx.LogDebug1($"equal? {ret}");
                
            return ret;
        }
    }
}
