/*
 * Sets up log4net for the updater with two named logs, its own "Updater" log and a shared
 * "CommonLog", each written by its own appender under the given base directory. Both appenders
 * share one pattern layout built from the base class's Pattern. DeleteLogs shuts logging down
 * before removing a log directory.
 */
using System;
using System.Collections.Generic;
using System.IO;
using log4net;
using log4net.Appender;
using log4net.Layout;
using Loggers;


namespace Updater
{
    internal class ModuleLogger : Logger
    {
        const string BaseName = "Updater";

        string Namespace => BaseName;

        public ModuleLogger(string basePath, string preffix) : base(basePath)
        {
            Initialize(basePath, preffix);
        }

        void Initialize(string basePath, string preffix)
        {
            var logModel = new LogModel(BaseName, BaseName, preffix);
            var commonModel = new LogModel("CommonLog", "CommonLog", preffix);

            // Maps each logger name to its model, so "Updater" and "CommonLog" resolve to separate
            // files sharing the same prefix.
            SetMap(new Dictionary<string, LogModel>
            {
                [Namespace] = logModel,
                ["CommonLog"] = commonModel
            });

            var layout = new PatternLayout { ConversionPattern = Pattern };
            // log4net applies a PatternLayout's ConversionPattern only after ActivateOptions, so
            // appenders built before this call would format with no pattern.
            layout.ActivateOptions();

            AddAppenders(new List<IAppender>
            {
                CreateAppender(basePath, logModel.Name1, preffix, layout),
                CreateAppender(basePath, commonModel.Name1, preffix, layout)
            });
        }

        /// <summary>
        /// The repository is shut down first so open appenders release their file handles before
        /// the recursive delete; a failure is only printed to the console.
        /// </summary>
        internal void DeleteLogs(string path)
        {
            try
            {
                LogManager.ShutdownRepository();
                var info = new DirectoryInfo(path);
                info.Delete(true);
            }
            catch (Exception exception)
            {

                Console.WriteLine(exception);
            }
        }
    }
}
