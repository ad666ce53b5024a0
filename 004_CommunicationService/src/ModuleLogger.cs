/*
 * Sets up log4net output for this module by mapping the module name to a single static logger. It
 * then registers one appender, created under the given base path with a pattern layout, using
 * helpers inherited from Logger.
 */
using System.Collections.Generic;
using Loggers;
using log4net;
using log4net.Appender;
using log4net.Layout;

namespace CommunicationService
{
    class ModuleLogger : Logger
    {
        private const string CommunicationServiceName = "CommunicationService";

        /// <summary>
        /// Returns the same constant used for the appender name, so the map key and the appender
        /// share one name.
        /// </summary>
        private string CommunicationServiceNamespace
        {
            get { return CommunicationServiceName; }
        }

        /// <summary>
        /// Static, so every instance maps the same logger.
        /// </summary>
        private static readonly ILog CommunicationServiceLog = LogManager.GetLogger("CommunicationService");
        public void Initialize(string basePath)
        {
            SetMap(new Dictionary<string, ILog>
                   {
                       { CommunicationServiceNamespace, CommunicationServiceLog }
                   });

            // In the pattern, %-5level left-aligns the level and pads it to five characters, so
            // "INFO" is written as "INFO ".
            var patternLayout = new PatternLayout
            {
                ConversionPattern = "%date [%thread] %-5level %logger - %indentation%message%newline"
            };
            // log4net layouts need ActivateOptions after their properties are set and before they
            // are used.
            patternLayout.ActivateOptions();

            AddAppenders(new List<IAppender>
                    {
                        CreateAppender(basePath, CommunicationServiceName, patternLayout)
                    });
        }
    }
}
