/*
 * Runs the config migration as a chain of four stages: backup, file move, storage validation and
 * cloud update. It shows each stage's progress through the TotalFiles and Current properties.
 * Stages are pushed one after another into a subject that is flattened with Switch. When a stage
 * ends, its callback pushes the next stage, and the last one signals done. Progress is moved onto
 * the synchronisation context of the thread that called Start.
 */
using System;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Reactive.Threading.Tasks;
using System.Threading;
using System.Windows;
using Ixnotro.Common.Configs;
using Ixnotro.Common.Migrate;
using Ixnotro.Common.Utils;
using UtilsCommon;
using Ixnotro.Service.Manager.Results;
using Ixnotro.Light.ValvoNia;
using ValvoNia.Interfaces.Types;
using UtilsDisposables;
using UtilsWpf;
using Loggers;
using Result = Ixnotro.Service.Manager.Results.MigrationViewModel.Result;

namespace Ixnotro.Service.Manager.ViewModels
{
	class MigrationViewModel: DependencyObject
	{
		public static readonly DependencyProperty TotalFilesProperty = PropDpEx.Register("TotalFiles");

		public static readonly DependencyProperty CurrentProperty = PropDpEx.Register("Current");



		private void Match(Unit done)
		{
		}


		public int TotalFiles
		{
			get { return (int)GetValue(TotalFilesProperty); }
			set { SetValue(TotalFilesProperty, value); }
		}

		public int Current
		{
			get { return (int)GetValue(CurrentProperty); }
			set { SetValue(CurrentProperty, value); }
		}

		public IObservable<Result> Start(string baseUri)
		{
			// The context is captured here, because it is needed for the UI property updates made
			// from the progress callbacks.
			var ctx = SynchronizationContext.Current;
			var compositeTrack = new CompositeTrack ();
			var subjDone = new Subject<Result> ();
			// Switch follows only the newest stage pushed into this subject and drops its
			// subscription to the previous one.
			var subjProcss = new Subject<IObservable<MigrationProcessItem>> ();

			subjProcss
				.Switch()
				.ObserveOnSafe(ctx)
				.Subscribe(it =>
				{
					TotalFiles = it.From;
					Current = it.I;
				}, e =>
				{
					e.Log();
					subjDone.OnNext(Result.ReturnWithDone(Unit.Default));
				}, compositeTrack);

			
			// The stages are nested so that each one is created only when the one before it ends:
			// backup, then move, then validate, then cloud update, then done.
			subjProcss.OnNext(BackupConfigs(()=> subjProcss.OnNext(MoveFiles(()=>subjProcss.OnNext(ValidateStorages(()=>subjProcss.OnNext(UpdatCloud(baseUri,
				()=> subjDone.OnNext(Result.ReturnWithDone(Unit.Default)) ))))))));


			// Merge drops skips, and the progress subscription held in compositeTrack is released
			// when the returned sequence ends.
			return Result
				.Merge(subjDone)
				.FinallySafe(compositeTrack.Dispose, e => e.Log());
		}
		

		IObservable<MigrationProcessItem> BackupConfigs(Action onNext)
		{

			var src = EnvironmentConfig.LegacyBaseConfigDir;
			// The backup target is the legacy config path with ".Temp" added to the end.
			var dest = EnvironmentConfig.LegacyConfigPath + ".Temp";


			return ConfMigrator
				.Backup(src, dest)
				.ObserveOnSafe(SynchronizationContext.Current)
				.FinallySafe(onNext, e => e.Log());
		}


		IObservable<MigrationProcessItem> MoveFiles(Action onNext)
		{
			var src = EnvironmentConfig.LegacyConfigPath;
			var dst = EnvironmentConfig.ServiceConfigPath;


			return ConfMigrator
				.Migrate(src, dst)
				.ObserveOnSafe(SynchronizationContext.Current)
				.FinallySafe(onNext, e => e.Log())
				;

		}


		IObservable<MigrationProcessItem> ValidateStorages(Action onNext)
		{
			var src = EnvironmentConfig.LegacyConfigPath;
			var dst = EnvironmentConfig.ServiceConfigPath;


			return ConfMigrator
				.MigrateStorageConfigs(src, dst)
				.ObserveOnSafe(SynchronizationContext.Current)
				.FinallySafe(onNext, e => e.Log())
				;
		}

		/// <summary>
		/// Waits for the first active licence state, then runs one cloud update with the current and
		/// legacy system ids; the whole wait is limited to 15 seconds, after which Timeout raises
		/// an error.
		/// </summary>
		IObservable<MigrationProcessItem> UpdatCloud(string baseUri, Action onNext)
		{

			// This manager lives only for one cloud update and is disposed in the finally block
			// below.
			var licMngr = new LicenseFileManager();

			var uri = baseUri;

			return licMngr.ObserveLicenseState
					.Where(it => it.LicenseLightState == LicenseLightStates.Active)
					.Take(1)
					.Select(it => ConfMigrator
						.UpdateCloud(uri, HardwareId.GetSystemId(), HardwareId.GetLegacySystemId(it.Email)), e => e.Log())
					.Switch()
					.ObserveOnSafe(SynchronizationContext.Current)
					.Take(1)
					.Timeout(TimeSpan.FromSeconds(15))
					.FinallySafe(() =>
					{
						// The manager is disposed before the done step is signalled, so it is
						// released before the migration reports done.
						licMngr.Dispose();
						onNext.Invoke();
					}, e => e.Log())
				;
		}
		

	}
}
