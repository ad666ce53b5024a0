/*
 * Sets up a log4net-based logger with three log models: analytics, common and frame. Each model is
 * registered in a map under a string key, and CreateAppender is called once per model with the
 * given base path. The analytics and common logs use the caller's prefix and the base class
 * Pattern layout. The frame log always uses the prefix "f" and writes bare messages. DeleteLogs
 * shuts log4net down before it removes a log folder, so the appenders let go of their files first.
 */
using log4net.Appender;
using log4net.Layout;
using Loggers;
using System;
using System.Collections.Generic;
using Ixnotro.Common.Configs;

using System.IO;

namespace Player.Pipe
{
    /// <summary>
    /// Помогает создавать логгер для модуля
    /// </summary>
    internal class ModuleLogger : Logger
    {
        /// <summary>
        /// NameSpaceBase презентера PB(PlayerBase)
        /// </summary>
        private const string PlayerBaseName = "PlayerBase";

        /// <summary>
        /// NameSpaceBase презентера PB(PlayerProcessors)
        /// </summary>
        private const string PlayerProcessorsName = "PlayerProcessors";

        /// <summary>
        /// NameSpaceBase презентера PB(PlayerUI)
        /// </summary>
        private const string PlayerUiName = "PlayerUi";
        private const string AnalyticsName = "VAnalytics";
        private const string FrameName = "log";
        private const string VideoName = "Video";

		private string PlayerNamespace { get; } = "Player";
        private string PlayerPipesNamespace { get; } = "Player.Pipe.PlayerPipes";
        private string PlayerUiElementsNamespace { get; } = "Player.Pipe.UiElements";
        /// <summary>
        /// Equals AnalyticsName, so the analytics model is keyed by the same string it uses for its
        /// names.
        /// </summary>
        private string AnalyticsNamespace { get; } = AnalyticsName;
        private string VideoNamespace { get; } = VideoName;

        /// <summary>
        ///     Инициализирует модуль логгера
        /// </summary>
        /// <param name="basePath">Пусть к папке логов</param>
        /// <param name="preffix">Префикс</param>
        public ModuleLogger(string basePath, string preffix) : base(basePath)
        {
            Initialize(basePath, preffix);
        }

        private void Initialize(string basePath, string preffix)
        {
            var processorsModel = new LogModel(AnalyticsName, AnalyticsName, preffix);
            var commonLogModel = new LogModel("CommonLog", "CommonLog", preffix);
            // The frame log ignores the caller's prefix. The same fixed "f" is passed to its
            // appender below, so the two match.
            var frameLogModel = new LogModel(FrameName, FrameName, "f");

            // Each key pairs a logger name with its model. The appenders below are built from the
            // same names.
            SetMap(
                new Dictionary<string, LogModel>()
                {
                    { AnalyticsNamespace, processorsModel },
                    { "CommonLog", commonLogModel },
                    { FrameName, frameLogModel },
                });

            // ActivateOptions must run after ConversionPattern is set, because a log4net layout
            // does not apply its pattern until then.
            PatternLayout pt = new PatternLayout()
            {
                ConversionPattern = Pattern
            };
            pt.ActivateOptions();

			// This layout writes only the message and a newline, with no timestamp or level. Only
			// the frame appender uses it.
			PatternLayout pt2 = new PatternLayout()
			{
                ConversionPattern = @"%message%newline"
			};
			pt2.ActivateOptions();

            AddAppenders(new List<IAppender>()
            {
                CreateAppender(basePath, processorsModel.Name1, preffix, pt),
                CreateAppender(basePath, commonLogModel.Name1, preffix, pt),
                CreateAppender(basePath, FrameName, "f", pt2),
            });
        }

        /// <summary>
        /// Удалить логи
        /// </summary>
        /// <param name="id">Идентификатор папки логов</param>
        internal void DeleteLogs(string id)
        {
            // Program passes this same combined path to the constructor as basePath, so this is
            // the folder the appenders write to.
            var logPath = Path.Combine(EnvironmentConfig.ServiceBaseLogsDir, id);

            try
            {
                // Closes all log4net appenders so their files are released before deletion.
                // Nothing is logged through log4net after this.
                log4net.LogManager.ShutdownRepository();

                var di = new DirectoryInfo(logPath);
                di.Delete(true);
            }
            catch (Exception e)
            {
                // Errors such as a missing folder go to the console, because log4net may already
                // be shut down here.
                Console.WriteLine(e);
            }
        }
    }
}
