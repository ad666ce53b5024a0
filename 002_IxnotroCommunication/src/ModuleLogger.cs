/*
 * Sets up logging for the communication module: Initialize maps the module namespace to one
 * log4net logger, then builds a pattern layout and adds one appender made from the base path and
 * that logger's name.
 */
using Loggers;
using log4net;
using log4net.Layout;
using System.Collections.Generic;

namespace Ixnotro.Communication
{
    public class ModuleLogger : Logger
    {
        /// <summary>
        /// Reads a compile-time constant, so declaring that constant below this field is safe.
        /// </summary>
        private static readonly ILog CommunicationServiceLog = LogManager.GetLogger(GarlebexCommunicationName);
        private const string GarlebexCommunicationName = "GarlebexCommunication";
        private string LorvetiaCommunicationNamespace
        {
            get { return "Ixnotro.Communication"; }
        }

        public void Initialize(string basePath)
        {
            Logger.SetMap(new Dictionary<string, ILog>
            {
                {LorvetiaCommunicationNamespace, CommunicationServiceLog}
            });

            var layout = new PatternLayout
            {
                ConversionPattern = "%date [%thread] %-5level %logger - %indentation%message%newline"
            };
            // log4net applies ConversionPattern only after ActivateOptions.
            layout.ActivateOptions();

            AddAppenders(new List<log4net.Appender.IAppender>
            {
                CreateAppender(basePath, GarlebexCommunicationName, layout)
            });
        }
    }
}
