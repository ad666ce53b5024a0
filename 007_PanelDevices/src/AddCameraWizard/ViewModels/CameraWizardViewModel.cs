/*
 * Turns the add-camera wizard into one stream of results, in either manual or auto mode, chosen
 * when the object is built. Start takes the URI stream from the active sub view model, throttles
 * it to 500 ms, moves it onto the given scheduler and maps each URI through dm or dp. Those
 * methods enable Apply only for a well-formed absolute URI and start a background stream check.
 * The check result is published through the replay subject and fed back to the sub view model on
 * the context that was current when Start was called. Apply, Cancel and each URI change give the
 * results that are merged.
 */
using Garlebex.NetworkUtilities;
using PanelDevices.AddCameraWizard.ViewModels.IpAddressMatch;
using PanelDevices.Config;
using PanelDevices.Results;
using System;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using UtilsCommon;
using UtilsDisposables;
using UtilsWpf;

using Loggers;

namespace PanelDevices.AddCameraWizard.ViewModels
{
    internal class CameraWizardViewModel : DependencyObject
    {
        void Match(Unit cancel, ManualDeviceConfigModel apply)
        {
        }

        /// <summary>
        /// Replays only the newest stream-check result, so a subscriber that joins late still gets
        /// the last known answer.
        /// </summary>
        private readonly ReplaySubject<bool> _subjUriHasStream = new ReplaySubject<bool>(1);

        private readonly IScheduler _ctx;

        public IObservableCommand<object> ApplyCommand { get; }
        public IObservableCommand<object> CancelCommand { get; }

        public bool IsManual { get; }
        public WizardAutoViewModel WizardAutoViewModel { get; }

        public WizardManualViewModel WizardManualViewModel { get; }

        public CameraWizardViewModel(bool isManual, string camXml, IScheduler ctx)
        {
            IsManual = isManual;
            _ctx = ctx;
            ApplyCommand = new SubjectCommand<object>();
            CancelCommand = new SubjectCommand<object>();

            // Apply stays disabled until dm or dp has seen a URI that is a well-formed absolute
            // URI.
            ApplyCommand.SetCanExecute(false);
            this.WizardAutoViewModel = new WizardAutoViewModel(camXml);
            this.WizardManualViewModel = new WizardManualViewModel();
        }

        public IObservable<Results.CameraWizardViewModel.Result> Start(IObservable<IpAddressViewModel[]> obsAddresses)
        {
            // The URI is read from the active mode only when Apply fires, so it reflects what is
            // entered at that moment.
            var applyObs = ApplyCommand.Select(_ =>
                Results.CameraWizardViewModel.Result.ReturnWithApply(
                    IsManual
                        ? WizardManualViewModel.GetUri()
                        : WizardAutoViewModel.GetUri()),
                e => LoggerEx.Log(e));
            // Captures the context current when Start is called; check results are pushed from
            // thread-pool tasks and are delivered back on that context.
            var obsUriHasStream = _subjUriHasStream.ObserveOn(SynchronizationContext.Current);
            // Throttle passes a URI only after 500 ms with no newer one, so fast typing triggers a
            // single check and validation for the final text.
            var obsWizardManual = IsManual
                ? WizardManualViewModel
                    .Start(obsUriHasStream)
                    .Throttle(TimeSpan.FromMilliseconds(500))
                    .ObserveOnSafe(_ctx)
                    .Select(it => it.Match(dm), e => LoggerEx.Log(e))
                : Observable.Empty<Results.CameraWizardViewModel.Result>();

            var obsWizardAuto = !IsManual
                ? WizardAutoViewModel.
                    Start(obsUriHasStream, obsAddresses).
                    Throttle(TimeSpan.FromMilliseconds(500)).
                    ObserveOnSafe(_ctx).
                    Select(it => it.Match(dp), e => LoggerEx.Log(e))
                : Observable.Empty<Results.CameraWizardViewModel.Result>();
            // Both sides already map to SkipReturn; this re-mapping keeps them as SkipReturn for
            // the merge.
            var d1 = obsWizardAuto.Select(_ => Results.CameraWizardViewModel.Result.SkipReturn());
            var d2 = obsWizardManual.Select(_ => Results.CameraWizardViewModel.Result.SkipReturn());
            var cancelObs = CancelCommand.Select(_ => Results.CameraWizardViewModel.Result.ReturnWithCancel(Unit.Default));
            return Results.CameraWizardViewModel.Result.Merge(d1, d2, applyObs, cancelObs);
        }

        private void CheckIsHasStream(string uriStr)
        {
            // A string that cannot be parsed even as relative starts no check, and the subject
            // keeps its previous value.
            if (!Uri.TryCreate(uriStr.NormalizeUriWithAtInPassword(), UriKind.RelativeOrAbsolute, out var uri))
            {
                return;
            }
            // Credentials embedded in the URI take precedence; the form fields of the active mode
            // are used only when both user name and password from the URI are empty.
            var creds = uriStr.GetCredentialsFromUri();
            var userName = creds?.UserName;
            var password = creds?.Password;
            if (string.IsNullOrEmpty(userName)
                && string.IsNullOrEmpty(password))
            {
                if (IsManual)
                {
                    userName = WizardManualViewModel.UserName;
                    password = WizardManualViewModel.Password;
                }
                else
                {
                    userName = WizardAutoViewModel.UserName;
                    password = WizardAutoViewModel.Password;
                }
            }
            // Runs off the calling thread; any exception is swallowed, so a failed check publishes
            // nothing, while a null result is published as false.
            Task.Run(() =>
            {
                try
                {
                    var b = VideoStreamHelper.CheckUri(uri, userName, password, CancellationToken.None);
                    _subjUriHasStream.OnNext(b.GetValueOrDefault());
                }
                catch
                {
                }
            }, CancellationToken.None);
        }

        private Results.CameraWizardViewModel.Result dm(string uri)
        {
            CheckIsHasStream(uri);
            var b = Uri.IsWellFormedUriString(uri.NormalizeUriWithAtInPassword(), UriKind.Absolute);
            (ApplyCommand as SubjectCommand<object>)?.SetCanExecute(b);
            return Results.CameraWizardViewModel.Result.SkipReturn();
        }

        /// <summary>
        /// Same steps as dm, used for the auto-mode stream.
        /// </summary>
        private Results.CameraWizardViewModel.Result dp(string uri)
        {
            CheckIsHasStream(uri);
            (ApplyCommand as SubjectCommand<object>)?.SetCanExecute(Uri.IsWellFormedUriString(uri.NormalizeUriWithAtInPassword(), UriKind.Absolute));
            return Results.CameraWizardViewModel.Result.SkipReturn();
        }
    }
}
