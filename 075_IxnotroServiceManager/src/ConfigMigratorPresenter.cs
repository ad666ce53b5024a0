/*
 * Shows a borderless, centred window that hosts the migration control, with a fresh migration view
 * model as its data context, and starts that view model's migration with the given base URI. The
 * window is shown as soon as Start runs, not when the result is subscribed. It closes when the
 * view model's sequence ends, and each view model result is turned into a close result.
 */
using System;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Windows;
using Ixnotro.Service.Manager.Controls;
using Ixnotro.Service.Manager.ViewModels;
using DravoDor;
using UtilsCommon;
using UtilsDisposables;
using Ixnotro.Service.Manager.Results;
using Loggers;

namespace Ixnotro.Service.Manager
{
	public class ConfigMigratorPresenter
	{
		readonly ContentPresenterFactory _presFactory;

		IScheduler _ctx;


		public ConfigMigratorPresenter(IScheduler syncCtxScheduler)
		{
			_presFactory = new ContentPresenterFactory();
			_ctx = syncCtxScheduler;
		}

		public IObservable<Results.ServiceManagerPresenter.Result> Start(string baseUri)
		{

			var compositeTrack = new CompositeTrack();
			var mainDlgPresenter = _presFactory.GetMainDialogPresenter();
			var ctrl = new MigrationControl();
			var vm = new ViewModels.MigrationViewModel();
			ctrl.DataContext = vm;


			// The title comes from the "Processing" application resource; if that resource is
			// missing, TryFindResource gives null and the title stays null.
			var wnd = new Window
			{
				ShowInTaskbar = false,
				WindowStartupLocation = WindowStartupLocation.CenterScreen,
				WindowStyle = WindowStyle.None,
				Title = Application.Current.TryFindResource("Processing")?.ToString(),
				Content = ctrl, 
				SizeToContent = SizeToContent.WidthAndHeight
			};

			wnd.Show();

			wnd.Activate();

			// Match turns each done result into ReturnWithClose, so finishing the migration asks
			// the caller to close.
			return vm
				.Start(baseUri)
				.FinallySafe(wnd.Close, e=> e.Log())
				.Select(it => it.Match(Results.ServiceManagerPresenter.Result.ReturnWithClose));

		}


		void Match(Unit close)
		{
		}
	}
}
