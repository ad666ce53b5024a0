/*
 * Keeps one process-wide manager for the UI settings file, built lazily through the base class Get
 * with a factory. Construction makes sure the directory exists, wraps a ConfigManager<UiConfig>
 * that has a default factory, and queues a write of defaults when nothing is stored. Each
 * read-modify-write is queued on one static event-loop scheduler. Changes come out as
 * previous/current pairs converted to UiConfigModel.
 */
using System;
using System.IO;
using System.Linq;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using System.Text;
using Ixnotro.Common.Configs;
using Ixnotro.Common.Types;
using Ixnotro.Common.Ui.Configs;
using Ixnotro.Resources.Defines;
using Loggers;
using UtilsCommon;
using UtilsDisposables;

namespace DravoDor.Config
{
	public class UiConfigManager : ConfigManagerBase<UiConfigManager>
	{
		
		private readonly ConfigManager<UiConfig> _confManager;

		private readonly CompositeTrack _disposables = new CompositeTrack();

		public IObservable<ConfigsPair<UiConfigModel>> ObserveConfig { get; }


		/// <summary>
		/// One EventLoopScheduler shared by every instance. It runs queued work on a single thread
		/// in order, so the Load-then-Save steps below run one after another.
		/// </summary>
		private static readonly IScheduler _ctx;


		static UiConfigManager()
		{
			_ctx =  new EventLoopScheduler();
		}

		public static UiConfigManager Get()
		{
			return Get(()=> new UiConfigManager());
		}

		private UiConfigManager()
		{
			PreparePath();


			_confManager = new ConfigManager<UiConfig>(EnvironmentUiConfig.UiConfigDir, EnvironmentConfig.ConfigName, DefaultConfig,
				_ctx, GetType().Name);
			_disposables.Add(_confManager);

			CreateDefault();

			// A missing previous config stays null through the ?. conversion. Errors from the
			// source stream are passed to the log callback.
			ObserveConfig = _confManager.ObserveConfig.
				Select(it => new ConfigsPair<UiConfigModel>(it.Previous?.Convert(), it.Current.Convert()),
					e =>
					{
						e.Log();
					}).ReplayShare();
		}

		/// <summary>
		/// Reads the file directly and synchronously, outside the scheduler and without an
		/// instance, and returns null when nothing could be loaded.
		/// </summary>
		public static UiConfigModel LoadConfig()
		{
			var config = ConfigManager<UiConfig>.LoadInitial(Path.Combine(EnvironmentUiConfig.UiConfigDir, EnvironmentConfig.ConfigName));
			if (config == null)
				return null;
			return config.Convert();
		}

		public void Save(UiConfigModel model)
		{
			_ctx.Invoke(() =>
			{
				
				_confManager.Save(model.Convert());
			}, e=>e.Log());
		}


		private UiConfigModel Load()
		{
			var config = _confManager.Load();
			if (config == null)
				return null;
			return config.Convert();
		}

		/// <summary>
		/// Each setter loads the current model on the scheduler thread, rebuilds it with one value
		/// replaced and saves it. Failures are logged and never thrown back to the caller.
		/// </summary>
		public void SetLocale(Locales loc)
		{
			_ctx.Invoke(() =>
			{
				var model = Load();
				var newModel = new UiConfigModel(loc, model.Theme, model.PlayerType, model.RenderFps, model.IdleTimeout);
				_confManager.Save(newModel.Convert());
			}, e=>e.Log());
		}

		public void SetPlayerType(PlayerType ptype)
		{
			_ctx.Invoke(() =>
			{
				var model = Load();
				var newModel = new UiConfigModel(model.Locale, model.Theme, ptype, model.RenderFps, model.IdleTimeout);
				_confManager.Save(newModel.Convert());
			}, e => e.Log());
		}

		public void SetIdleTimeout(int timeout)
		{
			_ctx.Invoke(() =>
			{
				var model = Load();
				var newModel = new UiConfigModel(model.Locale, model.Theme, model.PlayerType, model.RenderFps, timeout);
				_confManager.Save(newModel.Convert());
			}, e => e.Log());
		}

		public void SetTheme(Themes theme)
		{
			_ctx.Invoke(() =>
			{
				var model = Load();
				var newModel = new UiConfigModel(model.Locale, theme, model.PlayerType, model.RenderFps, model.IdleTimeout);
				_confManager.Save(newModel.Convert());
			}, e => e.Log());
		}


		private UiConfig DefaultConfig()
		{
			// Defaults are the RuRU locale, Black theme, PlayLabCd1L1 player, render rate 10 and
			// idle timeout 0.
			return UiConfig.Create(Locales.RuRU, Themes.Black, PlayerType.PlayLabCd1L1, 10, 0);
		}

		private void PreparePath()
		{
			try
			{
				Directory.CreateDirectory(EnvironmentUiConfig.UiConfigDir);
			}
			catch (Exception e)
			{
				// A failure here is only logged, so construction carries on.
				e.Log();
			}
		}

		private void CreateDefault()
		{
			_ctx.Invoke(() =>
			{
				
				var conf = Load();
				// Writes defaults only when Load finds no stored config.
				if (conf == null)
				{
					conf = DefaultConfig().Convert();
					_confManager.Save(conf.Convert());
				}
				

			}, e=>e.Log());
		}

		protected override void Dispose(bool disposing)
		{
			if (!disposing)
				return;
			Release(_disposables);
		}
	}
}
