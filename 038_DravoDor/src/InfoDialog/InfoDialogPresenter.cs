/*
 * Shows a dialog window hosting the info control, bound to a new view model started with the
 * version, license and location streams. The dialog's lifetime becomes a result stream. A close
 * result comes either when the window closes without a true dialog result, or when the view
 * model's stream emits. Each result closes the dialog through the presenter, and when the stream
 * ends a final close runs on the current synchronization context.
 */
using Ixnotro.Common.Ui.Control;
using Ixnotro.Common.Ui.Interfaces;
using Ixnotro.Common.Types;
using DravoDor.InfoDialog.Views;
using DravoDor.Results;
using Result = DravoDor.Results.InfoDialogPresenter.Result;
using ValvoNia.Interfaces.Types;
using Loggers;
using System;
using System.Reactive;
using System.Reactive.Linq;
using System.Threading;
using System.Windows;
using UtilsCommon;
using UtilsDisposables;
using UtilsWpf;

namespace DravoDor.InfoDialog
{
	internal class InfoDialogPresenter
	{
		void Match(Unit close)
		{
		}

		public IObservable<Result> Start(IContentPresenter iPresenter, VersionPlatform version, IObservable<LightLicense> observeLicState, IObservable<string> observeLocationName)
		{
			// The title comes from the application resource, or is null if that resource is
			// missing.
			var dlg = new DialogWindow() { Title = Application.Current.TryFindResource("TooltipShowInfo")?.ToString() };
			var d = new ViewModels.InfoDialogViewModel();
			var c = new InfoDialogControl() { DataContext = d };
			dlg.Content = c;
			iPresenter.Show(dlg, true, false);

			// The view model sets a dependency property from each name, so names are moved onto
			// the context current at this call.
			var locname = observeLocationName.ObserveOn(SynchronizationContext.Current);

			var res = d.Start(version, observeLicState, locname);

			// Closing with a true dialog result is ignored here. A false or non-bool result, such
			// as null, passes as a close.
			return FrameworkElementEx.ObserveClosed(dlg)
				   .Where(it => dlg.Result is bool closed ? !closed : true, e => LoggerEx.Log(e))
				   .Select(it => Result.ReturnWithClose(Unit.Default), e => LoggerEx.Log(e))
				   .Merge(res.Select(_ => Result.ReturnWithClose(Unit.Default)))
				   .Where(it => it != null)
				   .DoSafe(_ => iPresenter.Close(dlg, true), e => Logger.Log(e))
				   .FinallySafe(() =>
				   {
					   // Send runs the final close synchronously on the context that is current
					   // when the stream terminates.
					   SynchronizationContext.Current.Send
					   (
						  _ =>
						  {
							  iPresenter.Close(dlg, null);
						  }, null);
				   }, e => LoggerEx.Log(e)); /*user canceled or error happend*/
		}
	}
}
