using System;
using System.Collections.Generic;
using System.IO;
using System.Reactive.Concurrency;
using System.ServiceProcess;
using BrandContract;
using Ixnotro.Common.Configs;
using Loggers;
using Notify.Service.IPC;
using ServiceTool;
using UtilsCommon;
using UtilsDisposables;

namespace Notify.Service
{
	/// <summary>
	/// The brand's notify service. It takes the control codes ServiceUtil sends and starts, stops
	/// or restarts the brand's IxnotroService for the tools and windows that ask, and tells the UI
	/// over IPC when to close.
	/// </summary>
	public class NotifyService : ServiceBase
	{
		/// <summary>ServiceUtil.AskToStop</summary>
		public const int StopCommand = 130;
		/// <summary>ServiceUtil.AskToStart and AskToStartIxnotro</summary>
		public const int StartCommand = 131;
		/// <summary>ServiceUtil.AskToRestart</summary>
		public const int RestartCommand = 132;
		/// <summary>ServiceUtil.AskToShowInfo, sent by the UI as it closes on a failure</summary>
		public const int ShowInfoCommand = 143;

		private readonly string _brandName;
		private readonly int _brandId;
		private readonly ModuleLogger _logger;

		private CompositeTrack _disposables;
		private IScheduler _ctx;
		private NotificationIPCServer _server;
		private NotificationIconIPCServer _iconServer;

		public NotifyService()
		{
			// Service processes start in the system directory.
			Directory.SetCurrentDirectory(AppDomain.CurrentDomain.BaseDirectory);

			var res = ServiceResourceLoader.InitServiceResources();
			_brandName = (string)res.ResourceDictionary.Get<string, object>("BrandName", "");
			_brandId = (int)res.ResourceDictionary.Get<string, object>("BrandId", 0);
			_logger = new ModuleLogger(EnvironmentConfig.ServiceBaseLogsDir, "n");

			// ServiceUtil installs and addresses it under this name.
			ServiceName = _brandName + "NotifyService";
			CanStop = true;
			CanShutdown = true;
		}

		protected override void OnStart(string[] args)
		{
			$"Notify service start: {ServiceName}".Log();

			_disposables = new CompositeTrack();
			_ctx = _disposables.AddNew(new EventLoopScheduler());
			_server = _disposables.AddNew(new NotificationIPCServer(_ctx, _brandId.ToString()));
			_iconServer = _disposables.AddNew(new NotificationIconIPCServer(_ctx, _brandId.ToString()));
		}

		protected override void OnCustomCommand(int command)
		{
			$"Notify service command {command}".Log();

			switch (command)
			{
				case StopCommand:
					// The UI closes first, then the core service stops with its channels.
					_server.SendStopService(true);
					ServiceUtil.StopIxnotroService(_brandName);
					break;

				case StartCommand:
					ServiceUtil.StartIxnotroService(_brandName);
					break;

				case RestartCommand:
					ServiceUtil.StopIxnotroService(_brandName);
					// The stop request returns at once; the start follows once the service had
					// time to stop.
					_ctx.Schedule(TimeSpan.FromSeconds(3), () => ServiceUtil.StartIxnotroService(_brandName));
					break;

				case ShowInfoCommand:
					_iconServer.SendUiGoingToClose(true);
					break;
			}
		}

		protected override void OnStop()
		{
			"Notify service stop".Log();

			_iconServer?.SendRemoveNotifyIcon(true);
			_disposables?.Dispose(e => e.Log());
			_disposables = null;
		}

		protected override void OnShutdown()
		{
			OnStop();
		}
	}

	internal class ModuleLogger : Logger
	{
		/// <summary>
		/// One log, "CommonLog", in the file &lt;prefix&gt;CommonLog.txt of the Logs folder.
		/// </summary>
		public ModuleLogger(string basePath, string preffix)
			: base(basePath)
		{
			var logModel = new LogModel(CommonLogName, CommonLogName, preffix);
			SetMap(new Dictionary<string, LogModel> { { CommonLogName, logModel } });

			var layout = new log4net.Layout.PatternLayout { ConversionPattern = Pattern };
			layout.ActivateOptions();

			AddAppenders(new List<log4net.Appender.IAppender> {
				CreateAppender(basePath, logModel.Name1, preffix, layout)
			});
		}
	}
}
