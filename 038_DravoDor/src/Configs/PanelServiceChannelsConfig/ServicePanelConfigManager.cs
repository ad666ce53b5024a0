/*
 * Stores the service channel panel's settings in a config file and publishes them as pairs of
 * previous and current models. The constructor first tries to create the base UI config directory.
 * It then builds a ConfigManager from a default config and the shared scheduler. Save,
 * SetEventsWidth and SetHeight run through that scheduler; the last two load the stored config and
 * save a copy with one value changed.
 */
using System;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Subjects;
using System.IO;
using Ixnotro.Common.Configs;
using Ixnotro.Common.Ui.Configs;
using Loggers;
using UtilsCommon;
using UtilsDisposables;

namespace DravoDor.Configs.PanelServiceChannelsConfig
{
    /// <summary>
    /// Класс управляет конфигурационным файлом настроек панели сервисного канала.
    /// </summary>
    internal class ServicePanelConfigManager : ConfigManagerBase<ServicePanelConfigManager>
    {
        private readonly ConfigManager<ServicePanelConfig> _confManager;

        /// <summary>
        /// EventLoopScheduler runs queued work one item at a time on its own thread. Being static,
        /// it is shared by every instance, and it is also handed to the ConfigManager.
        /// </summary>
        private static readonly IScheduler _ctx = new EventLoopScheduler();

        public IObservable<ConfigsPair<ServicePanelConfigModel>> ObserveConfig { get; }

        public static ServicePanelConfigManager Get()
        {
            // Passes a factory to the base class Get. The private constructor leaves this as the
            // only way to build an instance.
            return Get(() => new ServicePanelConfigManager());
        }

        private readonly CompositeTrack _disposables = new CompositeTrack();

        private ServicePanelConfigManager()
        {
            PreparePath();

            _confManager =
                new ConfigManager<ServicePanelConfig>(EnvironmentUiConfig.ServicePanelConfigDir,
                    EnvironmentConfig.ConfigName,
                    DefaultConfig,
                    _ctx,
                    GetType().Name);
            // Registered here so that Dispose releases the ConfigManager.
            _disposables.Add(_confManager);

            // Previous may be null, so it is converted with ?.; Current is converted directly. The
            // second lambda logs any exception passed to it.
            ObserveConfig = _confManager.ObserveConfig.Select(it => new ConfigsPair<ServicePanelConfigModel>(it.Previous?.Convert(),
                    it.Current.Convert()),
                    e =>
                    {
                        e.Log();
                    })
                .ReplayShare();
        }

        /// <summary>
        /// Сохранить настройки панели сервисного канала.
        /// </summary>
        /// <param name="model"></param>
        public void Save(ServicePanelConfigModel model)
        {
            _ctx.Invoke(() =>
            {
                _confManager.Save(model.Convert());
            }, e =>
            {
                e.Log();
            });
        }

        /// <summary>
        /// Загрузить настройки панели сервисного канала.
        /// </summary>
        /// <returns></returns>
        private ServicePanelConfigModel Load() =>
            _confManager.Load()?.Convert();

        public void SetEventsWidth(double width)
        {
            _ctx.Invoke(() =>
            {
                var config = Load();
                // The comparison is an exact double comparison. If the stored EventsSize is 300
                // and width is 300, nothing is saved; with width 320, a model keeping the old Size
                // and Collapsed with EventsSize 320 is written.
                if (width != config.EventsSize)
                {
                    var model = new ServicePanelConfigModel(config.Size,
                        width,
                        config.Collapsed);
                    _confManager.Save(model.Convert());
                }
            }, e =>
            {
                e.Log();
            });
        }

        public void SetHeight(double height)
        {
            _ctx.Invoke(() =>
            {
                var config = Load();
                // With a stored Size of 0.5, SetHeight(0.7) saves (0.7, old EventsSize, old
                // Collapsed), while SetHeight(0.5) writes nothing.
                if ( height != config.Size)
                {
                    var model = new ServicePanelConfigModel(height,
                        config.EventsSize,
                        config.Collapsed);
                    _confManager.Save(model.Convert());
                }
            }, e =>
            {
                e.Log();
            });
        }

        /// <summary>
        /// Passed to the ConfigManager as its default. It sets only Collapsed and Size, so the
        /// panel starts expanded at 0.5.
        /// </summary>
        private ServicePanelConfig DefaultConfig() =>
            new ServicePanelConfig
            {
                Collapsed = false,
                Size = 0.5
            };       

        private void PreparePath()
        {
            try
            {
                // CreateDirectory does nothing when the directory already exists. Any exception is
                // logged and construction carries on.
                Directory.CreateDirectory(EnvironmentUiConfig.UiBaseConfigDir);
            }
            catch (Exception e)
            {
                e.Log();
            }
        }

        #region IDisposable implementation

        protected override void Dispose(bool disposing)
        {
            // Releases the tracked disposables only on the disposing path.
            if (!disposing) return;

            Release(_disposables);
        }

        #endregion
    }
}
