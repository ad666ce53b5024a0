/*
 * Runs a Windows service that keeps one active run at a time, held in `_disposables`. A run holds
 * an event-loop scheduler, an IPC ping server pinged every 500 ms, and what `StartCommon` builds:
 * the core `IxnotroService` with its notification, license, storage and connection-database parts.
 * Pause and the RUN and RESTART commands dispose the current run, and start, continue and those
 * commands build a new one. Pause, continue, custom commands and session changes run through
 * `Sync`, which puts them under one lock. Stop and shutdown push into `_subjOnShutdown`, which
 * each run maps to the core's `PrepareShutdown`; its first value leads to `Release`, which kills
 * the process.
 */
using System;
using System.IO;
using System.Net;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.ServiceProcess;
using BrandContract;
using Ixnotro.Communication.Core.Services;
using Ixnotro.Core;
using Ixnotro.Light.ValvoNia;
using Ixnotro.Service.IPC;
using Ixnotro.Storage;
using Ixnotro.Storage.DataBase;
using Ixnotro.Storage.Interfaces;
using Ixnotro.Storage.Interfaces.Types;
using ValvoNia.Interfaces;
using NotificationService;
using NotificationService.Contract;
using UtilsCommon;
using UtilsDisposables;
using Ixnotro.Common.Configs;
using Ixnotro.Storage.Configs;
using Loggers;
using Logger = Loggers.Logger;
using Ixnotro.Common.Types;


namespace Ixnotro.Service
{
	public partial class IxnotroService : ServiceBase
	{
		#region fields

		/// <summary>
		/// Owns every object of the current run; null when no run is active.
		/// </summary>
		private CompositeTrack _disposables;

		private IServiceResources _serviceRes;

		private string _brandName;
		private int _brandId;

		private ModuleLogger _moduleLoogger;

		public int BrandId => _brandId;
		public string BrandName => _brandName;

		#endregion


		#region subj

		/// <summary>
		/// Created once and passed to every core service built in `StartCommon`, so runs created
		/// later keep using the same stream of session reasons.
		/// </summary>
		private ISubject<SessionChangeReason> _subjSessions = new Subject<SessionChangeReason>();
		private readonly ISubject<Boolean>	_subjOnShutdown = new Subject<Boolean>();

		private readonly Object _sync = new Object();

		#endregion



		#region CTOR

		public IxnotroService()
		{
			LoggerE.Log(Environment.NewLine + "CTOR" + Environment.NewLine);

			InitializeComponent();

			// `InitLogger` must come before the renaming below because it sets `_brandName`; with
			// brand name "Ab" the service name becomes "AbIxnotroService".
			InitLogger();

			// Installed by ServiceUtil under the brand's name.
			ServiceName = _brandName + ServiceName;

			try
			{
				ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
			}
			catch (Exception e)
			{
				e.Log("Cannot apply TLS12..");
			}
		}

		public	void InitLogger()
		{
			try
			{
				// Makes relative paths used later resolve in the executable's folder rather than
				// the directory the process was started in.
				Directory.SetCurrentDirectory(AppDomain.CurrentDomain.BaseDirectory);

				AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;

				// A failure anywhere in this block is only written to the console, so `_brandName`
				// can stay null and `_brandId` 0.
				_serviceRes 			= ServiceResourceLoader.InitServiceResources();
				_moduleLoogger 			= new ModuleLogger(EnvironmentConfig.ServiceBaseLogsDir, "s");

				_brandName 				= (String)_serviceRes.ResourceDictionary.Get<String, Object>("BrandName", "");
				_brandId 				= (int)_serviceRes.ResourceDictionary.Get<String, Object>("BrandId", 0);
			}
			catch(Exception ex)
			{
				Console.WriteLine(ex.ToString());
			}
		}

		#endregion



		#region ServiceMethods

		private void	LogEvent(String message)
		{
			EventLog.WriteEntry(message);
		}

		/// <summary>
		/// `Run` is called here without `Sync`, so it is not serialised against custom commands.
		/// </summary>
		protected override void OnStart(String[] args)
		{
			Run();
			
			base.OnStart(args);
		}

		private void CurrentDomain_UnhandledException(Object sender, UnhandledExceptionEventArgs e)
		{
			var ae = e.ExceptionObject as Exception;
			if (ae == null)
				return;

			ae.Log();
        }



		/// <summary>
		/// Serialises handler bodies on `_sync` and logs exceptions instead of rethrowing them into
		/// the service callback.
		/// </summary>
		private void		Sync(Action act)
		{
			lock (_sync)
			{
				try
				{
					act?.Invoke();
				}
				catch (Exception e)
				{
					e.Log();
				}
			}
		}

		protected override void OnStop()
		{
			"OnStop".Log();
			
			// Starts the current run's `PrepareShutdown` chain; `base.OnStop` follows without
			// waiting for it.
			_subjOnShutdown.OnNext(true);

			base.OnStop();
		}

		protected override void OnShutdown()
		{
			"OnShutdown".Log();

			_subjOnShutdown.OnNext(true);
			
			base.OnShutdown();
		}

		protected override void OnCustomCommand(Int32 command)
		{
			"OnCustomCommand {0}".F(command).Log();
			base.OnCustomCommand(command);

			Sync(() =>
				{
					switch (command)
					{
						// The current run is disposed here, without ServiceBase.Stop and the
						// shutdown path, before Run starts again.
						case (int)ServiceStatusCommands.RUN:
							_disposables?.Dispose(e => e.Log());
							_disposables = null;
							
							Run();
							break;
						// STOP is accepted but changes nothing.
						case (int)ServiceStatusCommands.STOP:
							break;

						case (int)ServiceStatusCommands.STOP_RELEASE:
							"ServiceCommands.Stop atart release.".Log();
							// `StopService` calls `ServiceBase.Stop`, which raises `OnStop` and so
							// the shutdown chain.
							StopService();
							"ServiceCommands.Stop end release.".Log();
							break;

						case (int)ServiceStatusCommands.RESTART:
							// Unlike RUN, RESTART does nothing when no run is active.
							if (_disposables == null)
								break;

							_disposables?.Dispose(e => e.Log());
							_disposables = null;

							Run();
							break;

						case (int)ServiceStatusCommands.FORCE_RUN:
							// A stop is requested first, then a new run is built immediately in
							// the same locked call.
							StopService();

							ForceRun();
							break;
						default:
							break;
					}
				});
		}

		

		protected override void OnSessionChange(SessionChangeDescription changeDescription)
		{
			"OnSessionChange".Log();
			base.OnSessionChange(changeDescription);

			Sync(() =>
				{
					"SessionChange reason = {0}".F(changeDescription.Reason).Log();
					"SessionChange id = {0}".F(changeDescription.SessionId).Log();

					_subjSessions.OnNext(changeDescription.Reason);
				});
		}


		protected override bool OnPowerEvent(PowerBroadcastStatus powerStatus)
		{
			return base.OnPowerEvent(powerStatus);
		}


		/// <summary>
		/// Disposing the run without the shutdown signal leaves the process alive so `OnContinue`
		/// can build a fresh run.
		/// </summary>
		protected override void OnPause()
		{
			base.OnPause();

			Sync(() =>
				{
					_disposables?.Dispose(e => e.Log());
					_disposables = null;
				});
		}

		protected override void OnContinue()
		{
			base.OnContinue();

			Sync(() => Run());
		}


		#endregion


		#region logic methods

		/// <summary>
		/// Reached only from a run's shutdown subscription; killing the process means nothing after
		/// this call executes.
		/// </summary>
		private void Release()
		{
			"Release".Log();

			_disposables?.Dispose(e => e.Log());
			_disposables = null;

			System.Diagnostics.Process.GetCurrentProcess().Kill();
		}

		private void StopService()
		{
			"StopService".Log();
			if (CanStop)
			{
				"Can stop. Stop".Log();

				Stop();
			}
			else
			{
				"Can't stop.".Log();
			}
		}

		/// <summary>
		/// Replaces any current run with a new one. Exceptions are swallowed without logging, and a
		/// partly built `_disposables` stays in place.
		/// </summary>
		private void ForceRun()
		{
			try
			{
				"Run normally".Log();

				_disposables?.Dispose(e => e.Log());
				_disposables = new CompositeTrack();

				var scheduler 			= _disposables.AddNew(new EventLoopScheduler());
				var pingService 		= _disposables.AddNew(new ServiceIpcPingServer(scheduler, _brandId.ToString()));

				// `Interval` with 500 ms gives two pings per second, each sent on the scheduler's
				// thread.
				SafeEx.Subscribe(
					Observable.Interval(TimeSpan.FromMilliseconds(500))
							  .ObserveOnSafe(scheduler),
					_ => pingService.SendPing(true), e => e.Log(), _disposables
					);

				// The common part's own `CompositeTrack` is nested here, so disposing
				// `_disposables` tears down both.
				_disposables.Add(StartCommon(_serviceRes, pingService));
			}
			catch
			{
				// do nothing
			}
		}



		private void Run()
		{
			ForceRun();
		}


		#endregion



		#region Start methods


		/// <summary>
		/// Uses a second scheduler, separate from the ping scheduler, for storage and the core
		/// service. Errors are logged, and whatever was added before them is still returned for
		/// disposal.
		/// </summary>
		private IDisposable StartCommon(IServiceResources serviceRes, ServiceIpcPingServer pingService)
		{
			var disposables 		= new CompositeTrack();
			var scheduler			= disposables.AddNew(new EventLoopScheduler());

			try
			{
				"Start common".Log();

				try
				{
                    // Unlike `InitLogger`, this read passes no fallback value and is cast straight
                    // to int; a failure here is caught and logged below.
                    var brandId = (int)serviceRes.ResourceDictionary.Get<string, object>("BrandId");
                    var notificationService         =   disposables.AddNew	(new NotificationService.NotifyService(brandId));
					var license                     =   disposables.AddNew  (new LicenseServiceManager(brandId));
					
                    // `storageProvider` and `connectionDb` are not added to `disposables`.
                    var storageProvider             =   new StorageManager(scheduler, notificationService, serviceRes);
					IConnectionDb connectionDb      =   new HostConnectionDb(StorageEnvironmentConfig.ConnectionDatabaseName
																			,StorageEnvironmentConfig.ConnectionDatabasePath);

					var service = new Ixnotro.Core.IxnotroService(_subjSessions, VersionPlatform.GetVersion()
																					,license
																					,notificationService
																					,serviceRes
                                                                                    ,connectionDb
                                                                                    ,storageProvider
																					,scheduler
                                                                                    ,pingService);


                    var startDisposable = service.Run();
					disposables.Add(startDisposable);
					disposables.Add(service);

					// `Switch` drops a pending `PrepareShutdown` when another shutdown signal
					// arrives; its first value logs and then calls `Release`.
					SafeEx.Subscribe(_subjOnShutdown.Select(_ => service.PrepareShutdown()).Switch()
												, _ => 
													{ 
														"Service prepare shutdown completed.".Log();
														Release(); 
													}
												, e => e.Log(), disposables);
				}
				catch (Exception e)
				{
					e.Log();
				}
			}
			catch (Exception e)
			{
				e.Log();
			}

			return disposables;
		}

		#endregion


		#region Dispose routines

		protected override void Dispose(Boolean disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose(e => e.Log());
			}
			base.Dispose(disposing);
		}

		#endregion
	}
}
