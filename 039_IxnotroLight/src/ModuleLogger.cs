/*
 * Sets up logging for one log category, "CommonLog", by registering its model with the base logger
 * and then adding one appender built from the same base path and prefix. The constructor runs this
 * after the base constructor has received the base path.
 */
using System.Collections.Generic;
using Loggers;
using log4net;
using log4net.Appender;
using log4net.Layout;

namespace Ixnotro.Light
{
    class ModuleLogger : Logger
    {
        public ModuleLogger(string basePath, string prefix) : base(basePath)
        {
            Initialize(basePath, prefix);
        }

        private const string UiBaseName = "UiBase";
        private const string LicenseName = "License";
        private const string StorageName = "Storage";

        private string UiappNamespace = "Garlebex";
        private string LicenseCoreNamespace = "Ixnotro.Light.ValvoNia";
        private string LicenseShareNamespace = "ValvoNia";
        private string LorvetiaStorageNamespace = "Ixnotro.Storage";

        private void Initialize(string basePath, string prefix)
        {
            // The name "CommonLog" is passed twice; Name1 from this model later names the
            // appender.
            var companyModel = new LogModel("CommonLog", "CommonLog", prefix);
            SetMap(new Dictionary<string, LogModel>
            {
                {"CommonLog", companyModel},
            });

            var commonLogPattern = new PatternLayout()
            {
                ConversionPattern = Pattern
            };
            // log4net layouts apply ConversionPattern only after ActivateOptions, so this call
            // must come before the layout is used.
            commonLogPattern.ActivateOptions();
            
            // Only one appender is built, and it shares the layout above.
            var appenders = new List<IAppender>()
            {
                CreateAppender(basePath, companyModel.Name1, prefix, commonLogPattern)
            };
            AddAppenders(appenders);
        }
    }
}
