/*
 * Sets up the logger for this module. It defines one log named "CommonLog" that uses the given
 * prefix, registers it in the map and attaches a single appender under basePath. That appender
 * uses a pattern layout built from the shared Logger.Pattern.
 */
using log4net.Layout;
using Loggers;

namespace Ixnotro.StateInfo
{
    class ModuleLogger : Logger
    {
        public ModuleLogger(string basePath, string preffix) : base(basePath)
        {
            Initialize(basePath, preffix);
        }


        void Initialize(string basePath, string preffix)
        {
            var commonLog = new LogModel("CommonLog", "CommonLog", preffix);

            SetMap(new System.Collections.Generic.Dictionary<string, LogModel>() {
                { "CommonLog", commonLog}              
            });

            var layout = new PatternLayout { ConversionPattern = Logger.Pattern };
            // log4net layouts must have ActivateOptions called after their properties are set and
            // before they format events.
            layout.ActivateOptions();

            AddAppenders(new System.Collections.Generic.List<log4net.Appender.IAppender>() {
                CreateAppender(basePath, commonLog.Name1, preffix, layout)
            });
        }

    }
}
