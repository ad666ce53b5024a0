/*
 * Sends messages to log4net loggers picked by name prefix and writes them one at a time on a
 * single background thread. Subclasses register LogModel entries with SetMap and attach rolling
 * file appenders with CreateAppender and AddAppenders. GetLogger turns a type or channel name into
 * a LogModel, falling back to the CommonLog entry, and the internal Log queues the write. The map
 * and the scheduler are static and shared by every instance, so constructing a Logger only
 * prepares the log4net repository.
 */
namespace Loggers
{
    using log4net;
    using log4net.Appender;
    using log4net.Core;
    using log4net.Layout;
    using log4net.Repository.Hierarchy;
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.IO;
    using System.Linq;
    using System.Reactive.Concurrency;
    using System.Reactive.Linq;
    using System.Runtime.CompilerServices;

    /// <summary>
    /// Logger class. log4net wrapper
    /// </summary>
    public class Logger
    {
        /// <summary>
        /// GetLogger indexes this key whenever no prefix matches, so it must be registered before
        /// an unmatched name is logged.
        /// </summary>
        protected const string CommonLogName = "CommonLog";

        /// <summary>
        /// Maps a prefix or exact key to its LogModel. SetMap swaps in a new dictionary rather than
        /// editing this one.
        /// </summary>
        private static Dictionary<string, LogModel> _namespaceMap = new Dictionary<string, LogModel>();

        protected static string Pattern { get; } = "%date %message%newline";

        /// <summary>
        /// One EventLoopScheduler thread runs every queued write, so entries keep the order in
        /// which Log was called.
        /// </summary>
        private static readonly IScheduler _syncCtx;

        static Logger()
        {
            _syncCtx = new EventLoopScheduler();
        }

        public Logger(string basePath)
        {
            if (!string.IsNullOrWhiteSpace(basePath))
            {
                _ = Directory.CreateDirectory(basePath);
            }

            Start(basePath);
        }

        /// <summary>
        /// For subclasses that map loggers and add appenders in their own Initialize(basePath):
        /// only the root level and the Configured flag are set here, as Start does.
        /// </summary>
        protected Logger()
        {
            var hierarchy = (Hierarchy)LogManager.GetRepository();
            hierarchy.Root.Level = log4net.Core.Level.Info;
            hierarchy.Configured = true;
        }

        protected static IAppender CreateAppender(string basePath, string name, PatternLayout layout) => CreateAppender(basePath, name, "", layout);

        protected static IAppender CreateAppender(string basePath, string name, string pref, PatternLayout layout)
        {
            // Writes to basePath/pref+name.txt and rolls by size, keeping two backups.
            // ImmediateFlush puts each entry on disk as it arrives.
            var appender = new RollingFileAppender
            {
                Name = name,
                ImmediateFlush = true,
                File = Path.Combine(basePath, pref + name + ".txt"),
                AppendToFile = true,
                RollingStyle = RollingFileAppender.RollingMode.Size,
                MaxSizeRollBackups = 2,
                Layout = layout
            };
            appender.ActivateOptions();

            return appender;
        }

        protected static void AddAppenders(List<IAppender> appenders)
        {
            var hierarchy = (Hierarchy)LogManager.GetRepository();
            // Each appender joins the log4net logger named exactly like it. The appender name must
            // therefore match a LogModel's logger name for output to reach the file.
            appenders.ForEach(appender =>
            {
                ((log4net.Repository.Hierarchy.Logger)hierarchy.GetLogger(appender.Name)).AddAppender(appender);
            });
        }

        /// <summary>
        /// Configure the Log4Net And set the Log level to info
        /// </summary>
        public static void Start(string basePath)
        {
            try
            {
                var
                hierarchy = (Hierarchy)LogManager.GetRepository();
                var layout = new PatternLayout
                {
                    ConversionPattern = Pattern
                };
                layout.ActivateOptions();
                // A null or blank basePath throws here. The catch prints the error, and the level
                // and Configured lines below are skipped.
                Directory.CreateDirectory(basePath);

                hierarchy.Root.Level = log4net.Core.Level.Info;
                hierarchy.Configured = true;
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
            }
        }

        protected static void SetMap(Dictionary<string, LogModel> map)
        {
            // Existing entries are kept. A key present in both maps makes ToDictionary throw
            // ArgumentException, which leaves the old map in place.
            _namespaceMap = _namespaceMap.Concat(map).ToDictionary(k => k.Key, v => v.Value);
        }

        /// <summary>
        /// Each key maps to a LogModel over the logger of the same name as the given ILog.
        /// </summary>
        protected static void SetMap(Dictionary<string, ILog> map)
        {
            // Example: {"Shop.Db", dbLog} maps the prefix "Shop.Db" to a LogModel over the logger
            // named like dbLog's, with an empty prefix.
            SetMap(map.ToDictionary(k => k.Key, v => new LogModel(v.Value.Logger.Name, v.Key, "")));
        }

        internal static LogModel GetLogger(string name)
        {
            // Takes the first key in enumeration order that the name starts with, not the longest
            // one, so keys "App" and "App.Db" can both match "App.Db.Repo". No match means
            // CommonLog, and a null name throws.
            var k = _namespaceMap.Keys.FirstOrDefault(name.StartsWith);
            return _namespaceMap[k ?? CommonLogName];
        }

        internal static LogModel GetExactLogger(string name)
        {
            // Does no prefix matching and has no fallback; an absent key throws
            // KeyNotFoundException.
            return _namespaceMap[name];
        }

        /// <summary>
        /// Log the exception into Log4Net
        /// </summary>
        public static void Log(Exception err,
        [CallerFilePath] string caller = "",
        [CallerLineNumber] int ln = 0)
        {
            // StackTrace(1) skips this method, so frame 0 is the caller, and that caller's type
            // full name picks the logger.
            var logger = GetLogger(new StackTrace(1).GetFrame(0)?.GetMethod()?.DeclaringType?.FullName);
            var msg = $"{LogUtils.GetFileName(caller)}:Ln {ln}{Environment.NewLine}{err}";
            Log(logger, msg, Level.Error);
        }

        public enum Level
        {
            /// <summary>
            /// silent, *no log
            /// </summary>
            Silent,
            /// <summary>
            /// error
            /// </summary>
            Error,
            /// <summary>
            /// warning
            /// </summary>
            Warning,
            /// <summary>
            /// information
            /// </summary>
            Info,
            /// <summary>
            /// verbose
            /// </summary>
            Verbose
        }

        /// <summary>
        /// Log the message with teh <c>Level</c> into Log4Net
        /// </summary>
        internal static void Log(LogModel logger, string message, Level level)
        {
            // Schedule returns at once, so the caller never waits on log4net. Errors raised inside
            // reach only the console.
            _ = _syncCtx.Schedule(() =>
            {
                try
                {
                    switch (level)
                    {
                        case Level.Error:
                            logger.Log.Error(message);
                            break;
                        case Level.Warning:
                            logger.Log.Warn(message);
                            break;
                        // Info, Verbose and Silent all land here and are written at Info.
                        default:
                            logger.Log.Info(message);
                            break;
                    }
                }
                catch (Exception e)
                {
                    Console.WriteLine(e);
                }
            });
        }

        public class LogModel
        {
            public LogModel(string name, string nameSpace, string pref)
            {
                Name1 = name;
                Pref = pref;
                // The log4net logger is fetched once by Name1; NameSpace and Pref are only stored.
                Log = LogManager.GetLogger(Name1);
                NameSpace = nameSpace;
            }

            public string Name1 { get; }

            public string NameSpace { get; }

            public ILog Log { get; }

            public string Pref { get; }
        }

        private class Ehandler : IErrorHandler
        {
            public void Error(string message, Exception e, ErrorCode errorCode) { }
            public void Error(string message, Exception e) { }
            public void Error(string message) { }
        }
    }
}
