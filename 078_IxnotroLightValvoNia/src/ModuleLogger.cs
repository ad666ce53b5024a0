/*
 * Routes log output from this assembly's namespace and from the ValvoNia namespace to one log4net
 * logger named License. That logger writes through a single appender created under the given base
 * path, with date, thread, level and logger fields.
 */
using System.Collections.Generic;
using log4net;
using log4net.Appender;
using log4net.Layout;
using Loggers;

namespace Ixnotro.Light.ValvoNia {
    internal class ModuleLogger : Logger {
        private static readonly ILog LicenseLog = LogManager.GetLogger(LicenseName);

        private const string LicenseName = "License";

        public void Initialize(string basePath) {
            SetMap(new Dictionary<string, ILog> {
                { LicenseCoreNamespace, LicenseLog },
                { LicenseShareNamespace, LicenseLog },
            });
            var appender = new PatternLayout {
                ConversionPattern = "%date [%thread] %-5level %logger - %indentation%message%newline"
            };
            // log4net applies the conversion pattern only after ActivateOptions runs, so it must
            // follow the property setup.
            appender.ActivateOptions();
            AddAppenders(new List<IAppender>
            {
                CreateAppender(basePath, LicenseName, appender),
            });
        }

        private string LicenseCoreNamespace => typeof(ModuleLogger).Namespace;
        private string LicenseShareNamespace => "ValvoNia";
    }
}
