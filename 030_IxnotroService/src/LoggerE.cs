/*
 * `Log` extensions on exceptions and strings append lines stamped with time, caller file and line
 * to one shared text file. `ModuleLogger` configures a log4net-based logger with a single
 * "CommonLog" entry and one appender that uses the base class's `Pattern`.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Ixnotro.Common.Configs;
using System.Runtime.CompilerServices;
using Loggers;


namespace Ixnotro.Service
{
	static class LoggerE
	{
		#region routines

		public static void Log(this Exception err, [CallerFilePath] String caller = "", [CallerLineNumber] int ln = 0)
		{
			WriteToFile(err.ToString(), caller, ln);
		}

		public static void Log(this string inf, [CallerFilePath] String caller = "", [CallerLineNumber] int ln = 0)
		{
			WriteToFile(inf, caller, ln);
		}

		/// <summary>
		/// One lock for all callers, so concurrent writes append whole lines one after another.
		/// </summary>
		static readonly Object _sync = new Object();

		/// <summary>
		/// Appends one line to ServiceLog.txt in the service's Logs folder. Lines written before the
		/// brand resources name that folder go to the console.
		/// </summary>
		static void WriteToFile(string msg, string caller, int ln)
		{
			try
			{
				lock (_sync)
				{
					// Called on every write; it has no effect when the folder already exists.
					Directory.CreateDirectory(EnvironmentConfig.ServiceBaseLogsDir);
					File.AppendAllText(Path.Combine(EnvironmentConfig.ServiceBaseLogsDir, "ServiceLog.txt"),
						$"{DateTime.Now:yyyy-MM-dd HH:mm:ss,fff} {LogUtils.GetFileName(caller)}:Ln {ln,5} : {msg}{Environment.NewLine}");
				}
			}
			catch (Exception)
			{
				// Any failure, including a logs folder that cannot be resolved, falls back to
				// printing only the message.
				Console.WriteLine(msg);
			}
		}

		#endregion
	}

	internal class ModuleLogger : Logger
	{
		public ModuleLogger(String basePath, String preffix)
			: base(basePath)
		{
			Initialize(basePath, preffix);
		}

		void Initialize(string basePath, string preffix)
		{
			// The prefix passed in ("s" from the service) goes into the log model and the
			// appender.
			var serviceLogModel = new LogModel("CommonLog", "CommonLog", preffix);
			SetMap(new Dictionary<string, LogModel> {
				{"CommonLog", serviceLogModel},
			});

			var serviceLayout = new log4net.Layout.PatternLayout {
				ConversionPattern = Pattern
			};
			serviceLayout.ActivateOptions();

			AddAppenders(new List<log4net.Appender.IAppender>() {
				CreateAppender(basePath, serviceLogModel.Name1, preffix, serviceLayout)
			});
		}
	}
}
