/*
 * Derives every storage location from the base directories in EnvironmentConfig. Config lives
 * under ServiceBaseConfigDir/StorageConfig, data lives under ServiceBaseDataDir/StorageData with
 * one subfolder per kind, and temp data lives under ServiceBaseDataDir/TempData. Every member is a
 * computed property, so each read recombines the paths from the base values current at that
 * moment.
 */
using System.IO;
using Ixnotro.Common.Configs;

namespace Ixnotro.Storage.Configs
{
	public static class StorageEnvironmentConfig
	{
		static string StorageConfigDirName => "StorageConfig";
		static string StorageDataDirName => "StorageData";
		static string TempDirName => "TempData";

		static string StorageRecordingDirName => "Recording";
		static string StorageSnapshotDirName => "Snapshot";
		static string StorageHeatMapDirName => "HeatMap";
		static string StorageTrackMapDirName => "TrackMap";
		static string StorageDataBaseDirName => "Database";
		static string StorageDataBaseName => "Database.sdf";

		static string ConnectionDataBaseName => "Connection";

		public static string TempDir => Path.Combine(EnvironmentConfig.ServiceBaseDataDir, TempDirName);

		public static string StorageConfigDir => Path.Combine(EnvironmentConfig.ServiceBaseConfigDir, StorageConfigDirName);
		/// <summary>
		/// Example: with a data base directory B, this yields B/StorageData/Recording, joined with
		/// the platform separator.
		/// </summary>
		public static string DefaultRecordingPath => Path.Combine(EnvironmentConfig.ServiceBaseDataDir, StorageDataDirName, StorageRecordingDirName);
		public static string DefaultSnapshotPath => Path.Combine(EnvironmentConfig.ServiceBaseDataDir, StorageDataDirName, StorageSnapshotDirName);
		public static string DefaultHeatMapPath => Path.Combine(EnvironmentConfig.ServiceBaseDataDir, StorageDataDirName, StorageHeatMapDirName);
		public static string DefaultTrackMapPath => Path.Combine(EnvironmentConfig.ServiceBaseDataDir, StorageDataDirName, StorageTrackMapDirName);
		public static string DefaultDatabasePath => Path.Combine(EnvironmentConfig.ServiceBaseDataDir, StorageDataDirName, StorageDataBaseDirName);
		/// <summary>
		/// Resolves to the Connection entry inside the default Database directory, not inside any
		/// configured DataBasePath.
		/// </summary>
		public static string ConnectionDatabasePath => Path.Combine(DefaultDatabasePath, ConnectionDatabaseName);

		/// <summary>
		/// Returns the bare name Database.sdf, not a path.
		/// </summary>
		public static string DataBaseName => StorageDataBaseName;

		public static int DefaultEventsLivetime => 30;
		public static int DefaultRecordingSize => 300;
		public static string ConnectionDatabaseName => ConnectionDataBaseName;
	}
}
