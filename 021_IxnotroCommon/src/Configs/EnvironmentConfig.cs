using System;
using System.Collections.Concurrent;
using System.IO;

namespace Ixnotro.Common.Configs
{
	/// <summary>
	/// static config class
	/// i.e immutable
	/// </summary>
	public static class EnvironmentConfig
	{
		/// <summary>
		/// path to  backup data
		/// </summary>
		public static string BackupPath => Path.Combine(ServiceConfigPath, "Backup");

        /// <summary>
        /// path to legacy config data
        /// </summary>
        public static string LegacyConfigPath => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), ApplicationName);

		/// <summary>
		/// path to legacy config folder
		/// </summary>
		public static string LegacyBaseConfigDir => Path.Combine(LegacyConfigPath, ConfigBaseDirName);

		/// <summary>
		/// path to share config
		/// </summary>
		public static string ServiceConfigPath => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), ApplicationName);

		/// <summary>
		/// path to  share
		/// </summary>
		public static string ServiceBase => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), ApplicationName);

		/// <summary>
		/// path to config folder
		/// </summary>
		public static string ServiceBaseConfigDir =>
			Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), ApplicationName, ConfigBaseDirName);

		/// <summary>
		/// path to config backup folder
		/// </summary>
		public static string ServiceConfigBackupDir =>
			Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), ApplicationName, ConfigBaseDirName, ConfigBackupDirName);

		/// <summary>
		/// path to data folder
		/// </summary>
		public static string ServiceBaseDataDir =>
			Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), ApplicationName, DataBaseDirName);

		/// <summary>
		/// path to logs folder
		/// </summary>
		public static string ServiceBaseLogsDir =>
			Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), ApplicationName, LogsDirName);

		/// <summary>
		/// File name of the main config, relative to a config folder.
		/// </summary>
		public static string ConfigName => "Config.xml";

		/// <summary>
		/// (const) Application name
		/// - used to create data folders
		/// </summary>
		public static string ApplicationName { get; private set; }

		#region private fields

		static string ConfigBaseDirName = "Configs";
		static string ConfigBackupDirName = "Backup";
		static string DataBaseDirName = "Data";
		static string LogsDirName = "Logs";

		#endregion



		/// <summary>
		/// The argument becomes the folder name under the application data roots, not a full path.
		/// </summary>
		public static void InitConfig( string basePath )
		{
			//  init static data
			ApplicationName = basePath;
		}
	}
}
