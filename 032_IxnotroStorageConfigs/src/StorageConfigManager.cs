/*
 * Manages the service's storage configuration. It creates the config and default data directories,
 * loads and saves StorageConfig through a ConfigManager, and republishes each change as a pair of
 * StorageConfigModel values. The path setters load the current model and save a copy with one path
 * replaced. Setter work and channel directory deletions go through a single static
 * EventLoopScheduler, which is also given to the ConfigManager and runs its items one at a time on
 * its own thread. UpdateChannelsList aligns the per-channel directories under the config directory
 * with a given channel list.
 */
using System;
using System.CodeDom;
using System.IO;
using System.Linq;
using System.Reactive.Concurrency;
using Ixnotro.Common.Configs;
using Ixnotro.Common.Types;
using Loggers;
using UtilsCommon;
using UtilsDisposables;

namespace Ixnotro.Storage.Configs
{
	public class StorageConfigManager
		: ConfigManagerBase<StorageConfigManager>
		, IStorageConfigManager
	{
		readonly ConfigManager<StorageConfig> _confManager;

		public IObservable<ConfigsPair<StorageConfigModel>> ObserveConfig { get; }

		public string DataBaseName => StorageEnvironmentConfig.DataBaseName;

		static readonly IScheduler _ctx;

		string ConfigPath => Path.Combine(StorageEnvironmentConfig.StorageConfigDir, EnvironmentConfig.ConfigName);

		static StorageConfigManager()
		{
			_ctx = new EventLoopScheduler();
		}

		public static StorageConfigManager Get()
		{
			return Get(() => new StorageConfigManager());
		}

		readonly CompositeTrack _disposables = new CompositeTrack();

		/// <summary>
		/// PreparePath runs first so the config directory exists before the ConfigManager is
		/// created over it. Its failures are only logged, so construction continues.
		/// </summary>
		StorageConfigManager()
		{
			PreparePath();
			_confManager = _disposables.AddNew(new ConfigManager<StorageConfig>(StorageEnvironmentConfig.StorageConfigDir, EnvironmentConfig.ConfigName, DefaultConfig, _ctx, GetType().Name));
			// Previous may be null and is converted with ?., so the model pair keeps a null
			// Previous, while Current is converted unconditionally.
			ObserveConfig = 
				_confManager.ObserveConfig.Select(it => new ConfigsPair<StorageConfigModel>(it.Previous?.Convert(), it.Current.Convert()),
						e => e.Log())
					.ReplayShare();
		}

		/// <summary>
		/// Unlike the recording and snapshot helpers, this method combines directly, so a
		/// Path.Combine failure reaches the caller.
		/// </summary>
		public string GetHeatMapPath(StorageConfigModel conf, string channelId)
		{
			var ret = Path.Combine(conf.HeatMapPath, channelId);
			Directory.CreateDirectory(ret);
			return ret;
		}

		public string GetTrackMapPath(StorageConfigModel conf, string channelId)
		{
			var ret = Path.Combine(conf.TrackMapPath, channelId);
			Directory.CreateDirectory(ret);
			return ret;
		}

		public static string GetRecordingsPath(StorageConfigModel conf, string channelId)
		{
			var ret = GetChannelPath(conf.RecordingPath, channelId);
			Directory.CreateDirectory(ret);
			return ret;
		}

		public static string GetSnapshotPath(StorageConfigModel conf, string channelId)
		{
			var ret = GetChannelPath(conf.SnapshotPath, channelId);
			Directory.CreateDirectory(ret);
			return ret;
		}

		/// <summary>
		/// Logs the exception and returns null when Path.Combine throws, for example on a null
		/// argument.
		/// </summary>
		public static string GetChannelPath(string basePath, string channelId)
		{
			try
			{
				return Path.Combine(basePath, channelId);
			}
			catch(Exception e)
			{
				e.Log();
			}

			return null;
		}

		StorageConfigModel Load()
		{
			return _confManager.Load().Convert();
		}

		public StorageConfigModel GetDefault()
		{
			return DefaultConfig().Convert();
		}

		void PreparePath()
		{
			try
			{
				Directory.CreateDirectory(StorageEnvironmentConfig.StorageConfigDir);
				Directory.CreateDirectory(StorageEnvironmentConfig.DefaultHeatMapPath);
				Directory.CreateDirectory(StorageEnvironmentConfig.DefaultTrackMapPath);
			}
			catch(Exception e)
			{
				e.Log();
			}
		}

		StorageConfig DefaultConfig()
		{
			return StorageConfig.Create(StorageEnvironmentConfig.DefaultRecordingPath, 
				StorageEnvironmentConfig.DefaultSnapshotPath, StorageEnvironmentConfig.DefaultHeatMapPath,
					StorageEnvironmentConfig.DefaultTrackMapPath, StorageEnvironmentConfig.DefaultDatabasePath);
		}

		/// <summary>
		/// Load, compare and Save run together in one action passed to _ctx, so on the
		/// single-threaded scheduler no other setter's action runs between the read and the save.
		/// Passing the current value saves nothing.
		/// </summary>
		public void SetRecordingPath(string recordingPath)
		{
			_ctx.Invoke(() =>
				{
					var conf = Load();
					if(conf.RecordingPath == recordingPath) return;
					var model = new StorageConfigModel(recordingPath: recordingPath, snapshotPath: conf.SnapshotPath, heatMapPath: conf.HeatMapPath,
						trackMapPath: conf.TrackMapPath, dataBasePath: conf.DataBasePath);
					_confManager.Save(model.Convert());
				},
				e => e.Log());
		}

		public void SetSnapshotPath(string snapshotPath)
		{
			_ctx.Invoke(() =>
				{
					var conf = Load();
					if(conf.SnapshotPath == snapshotPath) return;
					var model = new StorageConfigModel(recordingPath: conf.RecordingPath, snapshotPath: snapshotPath, heatMapPath: conf.HeatMapPath,
						trackMapPath: conf.TrackMapPath, dataBasePath: conf.DataBasePath);
					_confManager.Save(model.Convert());
				},
				e => e.Log());
		}

		/// <summary>
		/// Directory names and channel ids are matched as strings through Id.ToString(). ToRemove
		/// entries are directory names and ToAdd entries are ids, and each set is processed with a
		/// logging error handler.
		/// </summary>
		public void UpdateChannelsList(Id<ICoreChannelConfigModel>[] actualChannels)
		{
			var items = EnumerableEx.UpdateJoin(GetChannelsConfigDirs(), actualChannels, l => l, r => r.ToString());
			items.ToRemove.ForEach(DeleteChannelConfig, e => e.Log());
			items.ToAdd.ForEach(CreateChannelConfigDir, e => e.Log());
		}

		void CreateChannelConfigDir(Id<ICoreChannelConfigModel> chanId)
		{
			Directory.CreateDirectory(Path.Combine(StorageEnvironmentConfig.StorageConfigDir, chanId.ToString()));
		}

		void DeleteChannelConfig(string name)
		{
			var fullName = Path.Combine(StorageEnvironmentConfig.StorageConfigDir, name);
			// The existence check runs on the calling thread, while the recursive delete, which
			// includes the directory's contents, goes through _ctx.
			if(!Directory.Exists(fullName)) return;

			_ctx.Invoke(() =>
				{
					var dir = new DirectoryInfo(fullName);
					dir.Delete(true);
				},
				e => e.Log());
		}

		string[] GetChannelsConfigDirs()
		{
			// Only directory names that parse as a Guid are listed, so other folders under the
			// config directory never reach UpdateJoin.
			return Directory.EnumerateDirectories(StorageEnvironmentConfig.StorageConfigDir)
				.Select(it => new DirectoryInfo(it).Name)
				.Where(it =>
				{
					Guid id;
					return Guid.TryParse(it, out id);
				}, e => e.Log()).ToArray();
		}

		protected override void Dispose(bool disposing)
		{
			// Release runs only on explicit disposal. _disposables holds the ConfigManager added
			// in the constructor.
			if(!disposing) return;

			Release(_disposables);
		}
	}
}
