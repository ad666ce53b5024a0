/*
 * Stores five storage paths inside a nested Config reached through Conf0 and maps them to and from
 * StorageConfigModel. StorageConfigManager loads and saves this form and builds its defaults
 * through Create.
 */
namespace Ixnotro.Storage.Configs
{
    public class StorageConfig
	{
		public Config Conf0 { get; set; }

		public class Config
		{
			public string RecordingPath { get; set; }
			public string SnapshotPath { get; set; }
			public string HeatMapPath { get; set; }
			public string TrackMapPath { get; set; }
			public string DataBasePath { get; set; }
		}

		internal static Config GetValid(StorageConfig conf)
		{
			// Returns Conf0 unchanged. When it is null, Convert throws NullReferenceException on
			// the first path read.
			return conf.Conf0;
		}

		public static StorageConfig Create(string recordingPath, string snapshotPath, string heatMapPath, string trackMapPath, string dataBasePath)
		{
			return new StorageConfig
			{
				Conf0 = new Config
				{
					RecordingPath = recordingPath,
					SnapshotPath = snapshotPath,
					DataBasePath = dataBasePath,
					TrackMapPath = trackMapPath,
					HeatMapPath = heatMapPath,
				}
			};
		}
	}

	static class StorageConfigEx
	{
		public static StorageConfig Convert(this StorageConfigModel model)
		{
			var db = model.DataBasePath;
			var snapshots = model.SnapshotPath;
			// All five parameters are strings, so only the named arguments keep each path in its
			// own slot; a positional mix-up would still compile.
			return
				StorageConfig.Create(recordingPath: model.RecordingPath, snapshotPath: snapshots, heatMapPath: model.HeatMapPath,
					trackMapPath: model.TrackMapPath, dataBasePath: db);
		}

		public static StorageConfigModel Convert(this StorageConfig config)
		{
			var conf = StorageConfig.GetValid(config);
			return new StorageConfigModel(recordingPath: conf.RecordingPath, snapshotPath: conf.SnapshotPath, heatMapPath: conf.HeatMapPath,
				trackMapPath: conf.TrackMapPath, dataBasePath: conf.DataBasePath);
		}
	}
}
