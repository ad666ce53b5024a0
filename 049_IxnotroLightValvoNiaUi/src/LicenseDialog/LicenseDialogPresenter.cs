/*
 * Shows a modal license dialog and turns what the user does in it into license actions and a
 * stream of results. Start builds the view and view model and maps each request from the view
 * model to an inner observable: plain cancel, logout after confirmation, server activation, or
 * validation of an email. Activation and validation run behind a progress dialog, call ShowRetCode
 * with the status code, and may activate the license manager. Their results merge with a cancel
 * result raised when the window closes without a true result. The first non-null result closes the
 * dialog.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Reactive;
using System.Reactive.Linq;
using System.Threading;
using System.Windows;
using Ixnotro.Common.Types;
using Ixnotro.Common.Ui.Control;
using Ixnotro.Common.Ui.Control.Dialogs;
using Ixnotro.Common.Ui.Interfaces;
using ValvoNia.Interfaces;
using UtilsCommon;
using ValvoNia.Interfaces.Results;
using ValvoNia.Interfaces.Types;
using UtilsDisposables;
using UtilsWpf;
using Ixnotro.Light.ValvoNia.Ui.LicenseDialog.ViewModels;
using Ixnotro.Light.ValvoNia.Ui.LicenseDialog.Views;
using Loggers;

namespace Ixnotro.Light.ValvoNia.Ui.LicenseDialog
{
    public class LicenseDialogPresenter : ILicenseDialogPresenter
    {
        private readonly ILicenseManager _licManager;
        private readonly ILicenseValidationManager _licValidate;

        public LicenseDialogPresenter(
            ILicenseManager licManager,
            ILicenseValidationManager licValidate)
        {
            _licManager = licManager;
            _licValidate = licValidate;
        }

        /// <summary>
        /// Each emitted item is itself an observable. Callers are expected to flatten or subscribe
        /// to the inner ones to get the actual result.
        /// </summary>
        public IObservable<IObservable<LicenseDialogResult.Result>> Start(IContentPresenter iPresenter)
        {
            var disp = new CompositeTrack();

            // The context is captured here, on the calling thread. It is later passed to
            // ObserveOnSafe and used by the final Send to close the dialog.
            var sync = SynchronizationContext.Current;

            var view = new LicenseDialogControl();
            var dlg = new DialogWindow
            {
                Title = Application.Current.TryFindResource("AccountInfo")?.ToString(),
                Content = view,
                MinWidth = 400,
                SizeToContent = SizeToContent.WidthAndHeight
            };

            var vm = new LicenseDialogViewModel();
            view.DataContext = vm;

            // Match picks one of four lambdas for each request. The third and fourth use
            // ProcessDialog.Start, whose seed pair (NothingToDo with a default value) leads to a
            // cancel result when nothing else arrives.
            var results = vm
                .Start(_licManager.ObserveLicenseState.ObserveOnSafe(sync))
                .Select(it => it
                    .Match(
                        _ => Observable.Return(LicenseDialogResult.Result.ReturnWithCancel(Unit.Default)),
                        email =>
                        {
                            var caption = Application.Current.TryFindResource("ConfirmLogout");
                            var areYouSure = new AreYouSureDialog();
                            areYouSure.Title = Application.Current.TryFindResource("ChooseAction")?.ToString();
                            areYouSure.Caption = $"{caption} {email} ?";
                            // Only a true answer from the modal confirmation removes the license.
                            // A false answer leaves it unchanged.
                            if (iPresenter.ShowModal<bool>(areYouSure))
                            {
                                _licManager.RemoveLicense();
                            }

                            // Empty yields no result, so a logout does not close the license
                            // dialog.
                            return Observable.Empty<LicenseDialogResult.Result>();
                        },
                        inf =>
                        {
                            // The password is kept in the static Globals before activation starts.
                            Globals.Password = inf.Password;
                            var process = new ProcessDialog(true);
                            process.Title = Application.Current.TryFindResource("Processing")?.ToString();
                            process.Width = 350;
                            process.Caption = Application.Current.TryFindResource("PleaseWait")?.ToString();
                            return process
                                .Start(iPresenter,
                                    _licValidate
                                        .ActivateFromServer(inf)
                                        .ObserveOnSafe(sync),
                                    new KeyValuePair<StatusCodes, ActivateData>(StatusCodes.NothingToDo, default))
                                .Select(ret =>
                                {
                                    ShowRetCode(ret.Key, iPresenter);
                                    // NotVerified still activates here, unlike the validation
                                    // branch below. For example, NotVerified with a value shows
                                    // the not-verified info dialog, activates, and returns
                                    // ReturnWithDone(NotVerified).
                                    if (ret.Key == StatusCodes.Success || ret.Key == StatusCodes.NotVerified)
                                    {
                                        _licManager.Activate(ret.Value);
                                    }

                                    // A null value means no activation data arrived, so the caller
                                    // sees a cancel instead of done.
                                    return ret.Value != null
                                        ? LicenseDialogResult.Result.ReturnWithDone(ret.Key)
                                        : LicenseDialogResult.Result.ReturnWithCancel(Unit.Default);
                                }, ex =>
                                {
                                    LoggerEx.Log(ex);
                                })
                                .FinallySafe(() => process.Close(), ex => LoggerEx.Log(ex));
                        },
                        email =>
                        {
                            try
                            {
                                var process = new ProcessDialog(true);
                                process.Title = Application.Current.TryFindResource("Processing")?.ToString();
                                process.Width = 350;
                                process.Caption = Application.Current.TryFindResource("PleaseWait")?.ToString();
                                return process
                                    .Start(iPresenter,
                                        _licValidate
                                            .Validate(email),
                                        new KeyValuePair<StatusCodes, ActivateData>(StatusCodes.NothingToDo, default))
                                    .Select(ret =>
                                    {
                                        // The order differs from the activation branch: validation
                                        // activates only on Success, and activates before the code
                                        // is shown.
                                        if (ret.Key == StatusCodes.Success)
                                        {
                                            _licManager.Activate(ret.Value);
                                        }

                                        ShowRetCode(ret.Key, iPresenter);
                                        return ret.Value != null
                                            ? LicenseDialogResult.Result.ReturnWithDone(ret.Key)
                                            : LicenseDialogResult.Result.ReturnWithCancel(Unit.Default);
                                    }, ex => { LoggerEx.Log(ex); })
                                    .FinallySafe(() => process.Close(), ex => LoggerEx.Log(ex));
                            }
                            catch (Exception ex)
                            {
                                LoggerEx.Log(ex);
                            }

                            // This is reached only when building the process pipeline throws,
                            // because the try block otherwise returns.
                            return Observable.Return(LicenseDialogResult.Result.ReturnWithCancel(Unit.Default));
                        }),
                    e => Logger.Log(e));

            iPresenter.Show(dlg, true, false);

            // Two sources are merged. The close stream passes only closes whose Result is not a
            // true bool and turns them into cancel results; the other source is the per-request
            // results. Each non-null item closes the dialog through DoSafe.
            return dlg
                .ObserveClosed()
                .Where(it => !(dlg.Result is bool closedWithResult) || !closedWithResult, e => LoggerEx.Log(e))
                .Select(_ => Observable.Return(LicenseDialogResult.Result.ReturnWithCancel(Unit.Default)), e => LoggerEx.Log(e))
                .Merge(results)
                .Where(it => it != null)
                .DoSafe(_ => iPresenter.Close(dlg, true), e => Logger.Log(e))
                .FinallySafe(() =>
                    {
                        disp.Dispose(e => LoggerEx.Log(e));
                        // Send runs the close synchronously on the captured context, so the window
                        // is touched from the thread that created it.
                        sync.Send(_ => iPresenter.Close(dlg, null), null);
                    },
                    e => LoggerEx.Log(e));
        }

        /// <summary>
        /// Shows the server's status as an info dialog. Every code falls back to the common error
        /// text unless a case below replaces it.
        /// </summary>
        private void ShowRetCode(StatusCodes code, IContentPresenter iPresenter)
        {
            var infDlg = new InfoDialog
            {
                Title = Application.Current.TryFindResource("ImportantInfo")?.ToString(),
                Width = 350,
                Caption = Application.Current.TryFindResource("CloudResponse")?.ToString()
            };
            var msg = Application.Current.TryFindResource("StatusCodesCommonError")?.ToString();
            switch (code)
            {
                case StatusCodes.NotVerified:
                    msg = Application.Current.TryFindResource("StatusCodesNotVerified")?.ToString();
                    break;
                // AlreadyActivated keeps the common error text.
                case StatusCodes.AlreadyActivated:
                    break;
                case StatusCodes.WrongPassword:
                    msg = Application.Current.TryFindResource("StatusCodesWrongCredentials")?.ToString();
                    break;
                case StatusCodes.UserNotExists:
                    msg = Application.Current.TryFindResource("StatusCodesUserNotExists")?.ToString();
                    break;
                // Success returns before any info dialog is shown. For example, successful
                // validation shows nothing and returns ReturnWithDone(Success).
                case StatusCodes.Success:
                    return;
            }

            infDlg.Info = msg;
            iPresenter.Show(infDlg, true, false);
        }
    }
}
