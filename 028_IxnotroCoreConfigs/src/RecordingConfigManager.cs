/*
 * Manages one recording channel's config file and exposes it as models. The constructor creates
 * the channel directory, then a ConfigManager for the file inside it. ObserveConfig turns each
 * previous/current pair into models, and Save converts a model back before writing it. All
 * instances share one EventLoopScheduler, so work from every channel runs in turn on its one
 * thread.
 */
using System;
using System.IO;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using Ixnotro.Common.Configs;
using Loggers;
using UtilsCommon;
using UtilsDisposables;

namespace Ixnotro.Core.Configs
{
	public partial class RecordingConfigManager : ConfigManagerBase<RecordingConfigManager>, IRecordingConfigManager
	{
		private readonly ConfigManager<CoreRecordingConfig> _confManager;
		private readonly string                             _chanName;

		private static readonly IScheduler _ctx;

		public IObservable<ConfigsPair<CoreRecordingConfigModel>> ObserveConfig { get; }

		static RecordingConfigManager()
		{
			_ctx = new EventLoopScheduler();
		}

		public static RecordingConfigManager Get(string chanId) => Get(() => new RecordingConfigManager(chanId));

		private readonly CompositeTrack _disposables = new CompositeTrack();

		private RecordingConfigManager(string chanId)
		{
			_chanName = chanId;

			// Runs before the ConfigManager is built so the directory already exists; a failure is
			// only logged, not thrown.
			PreparePath(chanId);

			_confManager = new ConfigManager<CoreRecordingConfig>(
				Path.Combine(CoreEnvironmentRecordingConfig.CoreConfigDir, chanId),
				CoreEnvironmentRecordingConfig.ConfigName, DefaultConfig, _ctx, GetType().Name+"_"+chanId);
			_disposables.Add(_confManager);

			// Previous may be absent, so it is converted with ?.; Current is converted directly.
			ObserveConfig = _confManager.ObserveConfig.Select((it) => new ConfigsPair<CoreRecordingConfigModel>(it.Previous?.Convert(), it.Current.Convert()), (e) =>
			{
				Logger.Log(e);
			}).ReplayShare();
		}

		public void Save(CoreRecordingConfigModel model)
		{
			// Exceptions from conversion or saving are logged and not passed to the caller.
			_ctx.Invoke(() => { _confManager.Save(model.Convert()); }, (e) => e.Log());
		}

		private CoreRecordingConfigModel Load()
		{
			return _confManager.Load().Convert();
		}

		private void PreparePath(string channelName)
		{
			try
			{
				Console.WriteLine("Prepare path: "+CoreEnvironmentRecordingConfig.CoreConfigDir+" for "+channelName);
				Directory.CreateDirectory(Path.Combine(CoreEnvironmentRecordingConfig.CoreConfigDir, channelName));
			}
			catch (Exception e)
			{
				e.Log("Channel ID: "+channelName);
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (!disposing)
				return;

			// Releases the ConfigManager that the constructor added to _disposables.
			Release(_disposables);
		}
	}
}
