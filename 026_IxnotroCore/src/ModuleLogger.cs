/*
 * Configures log4net output either for the core service or for one channel. Each setup passes a
 * name-to-logger map to SetMap and attaches an appender built with the same pattern layout. The
 * per-channel setup also remembers its appender by id, so DeleteLogs can close it before removing
 * that channel's files.
 */
using log4net;
using log4net.Appender;
using log4net.Layout;
using Loggers;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UtilsCommon;
using UtilsDisposables;

namespace Ixnotro.Core
{
    internal class ModuleLogger : Logger
    {
        private const string ServiceBaseName = "ServiceBase";
        private static readonly ILog ServiceBaseLog = LogManager.GetLogger(ServiceBaseName);
        private string ServiceCoreNamespace => "Ixnotro.Core";


        /// <summary>
        /// Maps channel ids to appenders and is filled only by InitializeForChannel; calling it
        /// twice with the same id makes Dictionary.Add throw.
        /// </summary>
        private Dictionary<string, IAppender> _appendersMap;

        public ModuleLogger() :
            base()
        {
            _appendersMap = new Dictionary<string, IAppender>();

        }

        public void Initialize(string basePath)
        {
            SetMap(new Dictionary<string, ILog>() { { ServiceCoreNamespace, ServiceBaseLog } });

            var layout = new PatternLayout
            {
                ConversionPattern = "%date [%thread] %-5level %logger - %indentation%message%newline"
            };
            // A log4net layout must have ActivateOptions called after its properties are set and
            // before it is used.
            layout.ActivateOptions();

            AddAppenders(new List<IAppender> {
                CreateAppender(basePath, ServiceBaseName, layout) });
        }

        public void InitializeForChannel(string basePath, string id)
        {
            SetMap(new Dictionary<string, ILog>() { { id, LogManager.GetLogger(id) } });

            var layout = new PatternLayout
            {
                ConversionPattern = "%date [%thread] %-5level %logger - %indentation%message%newline"
            };
            layout.ActivateOptions();

            var appender = CreateAppender(basePath, id, layout);
            _appendersMap.Add(id, appender);

            AddAppenders(new List<IAppender> {
                appender });
        }



        internal void DeleteLogs(string path, string id)
        {
            try
            {
                // An unknown id leaves item null, so closing is skipped but deletion still runs.
                _appendersMap.TryGetValue(id, out var item);
                item?.Close();
                // Matching is by name prefix: with id "ch1", a file named "ch10.log" is deleted
                // too.
                Directory.EnumerateFiles(path).Select(i => new FileInfo(i), e => e.Log()).Where(i => i.Name.StartsWith(id)).ForEach(i => { File.Delete(i.FullName); }, e => e.Log());
            }
            catch (System.Exception ex)
            {
                // Failures, such as a missing directory, go to the console instead of propagating
                // to the caller.
                System.Console.WriteLine(ex);
            }
        }
    }
}
