/*
 * Publishes the stored licence as LightLicense. It makes sure the licence folders exist, wraps a
 * FileManager of LightLicenseData with NotLogged as the default, and converts every value it
 * emits. Writes from SaveConfig and SetLicenseData are queued on the same scheduler that loads the
 * file, and observers see them only once the file watcher reloads the saved data.
 */
using Ixnotro.Common.Configs;
using ValvoNia.Config;
using ValvoNia.Interfaces.Types;
using Loggers;
using System;
using System.IO;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using UtilsCommon;
using UtilsDisposables;

namespace Ixnotro.Light.ValvoNia
{
    public class LicenseFileManager : DisposableBase
    {
        private readonly ReplaySubject<LightLicense> _subjConfig;

        private readonly CompositeTrack _disposables;
        private readonly FileManager<LightLicenseData> _confManager;
        /// <summary>
        /// Static, so every instance shares one event-loop thread and file loads and saves never
        /// overlap, even across instances.
        /// </summary>
        private static readonly IScheduler _ctx = new EventLoopScheduler();

        public IObservable<LightLicense> ObserveLicenseState => _subjConfig;

        private string ConfigPath => Path.Combine(LicenseEnvironmentConfig.LicenseConfigDir, EnvironmentConfig.ConfigName);

        static LicenseFileManager()
        {

        }

        /// <summary>
        /// Reads Data\LicenseData\License.lic (AES XML) and watches it; a missing or unreadable
        /// file gives the not-logged default, which FileManager writes in its place.
        /// </summary>
        public LicenseFileManager()
        {
            _subjConfig = new ReplaySubject<LightLicense>(1);
            _disposables = new CompositeTrack();

            // Runs before FileManager is built; directory errors are only logged, so construction
            // carries on.
            PreparePath();

            _confManager = _disposables.AddNew(new FileManager<LightLicenseData>(
                LicenseEnvironmentConfig.LicenseDataDir,
                LicenseEnvironmentConfig.LicenseFileName,
                DefaultConfig,
                _ctx));

            _confManager.ObserveLicense
                .Select(it => it.Convert(), e => e.Log())
                .Subscribe(_subjConfig.OnNext, e => e.Log(), _disposables);
        }

        public void SaveConfig(LightLicense model)
        {
            _ctx.Invoke(() => _confManager.Save(LightLicenseEx.Convert(model))
            , e => e.Log());
        }

        /// <summary>
        /// Empty identity with NotLogged, used when no readable licence file exists and when the
        /// file is deleted.
        /// </summary>
        private LightLicenseData DefaultConfig()
        {
            return new LightLicenseData
            {
                Id = null,
                UserName = null,
                Email = null,
                LicenseLightState = LicenseLightStates.NotLogged
            };
        }

        /// <summary>
        /// RemoveLicense in the service manager passes all nulls with NotLogged here, which stores
        /// the same values as the default.
        /// </summary>
        public void SetLicenseData(string id, string name, string email, LicenseLightStates state)
        {
            LightLicense dat = new LightLicense(id, name, email, state);
            _ctx.Invoke(() => _confManager.Save(LightLicenseEx.Convert(dat))
            , e => e.Log());
        }

        private void PreparePath()
        {
            try
            {
                Directory.CreateDirectory(LicenseEnvironmentConfig.LicenseConfigDir);
                Directory.CreateDirectory(LicenseEnvironmentConfig.LicenseDataDir);
            }
            catch (Exception e)
            {
                e.Log();
            }

        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                _disposables.Dispose(e => e.Log());
            }
        }
    }
}
