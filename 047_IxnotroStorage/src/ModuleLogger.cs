/*
 * Sets up storage logging by mapping the storage namespace to one shared log4net logger, then
 * registering a single appender built from the base path with a timestamped pattern layout.
 */
using System.Collections.Generic;
using Loggers;
using log4net.Appender;
using log4net.Layout;
using log4net;

namespace Ixnotro.Storage
{
    internal class ModuleLogger : Logger
    {
        private const string StorageName = "Storage";
        private static readonly ILog StorageLog = LogManager.GetLogger(StorageName);

        private string LorvetiaStorageNamespace => "Ixnotro.Storage";
        public void Initialize(string basePath)
        {
            SetMap(
                new Dictionary<string, ILog>
                {
                    {LorvetiaStorageNamespace, StorageLog}
                });

            var layout = new PatternLayout {ConversionPattern = @"%date [%thread] %-5level %logger - %indentation%message%newline"};
            // log4net layouts need ActivateOptions after their properties are set and before an
            // appender uses them.
            layout.ActivateOptions();

            AddAppenders(
                new List<IAppender>
                {
                    CreateAppender(basePath, StorageName, layout)
                });
        }
    }
}
