using System;
using System.Reactive;
using System.Reactive.Linq;
using System.Windows;
using Loggers;
using UtilsDisposables;
using UtilsWpf;
using ValvoNia.Interfaces.Types;

namespace Ixnotro.Light.ValvoNia.Ui.LicenseDialog.ViewModels
{
    /// <summary>
    /// The licence dialog's state: the signed-in account from the licence state, or the email and
    /// password typed to activate. Its commands become the requests that LicenseDialogPresenter
    /// carries out.
    /// </summary>
    public class LicenseDialogViewModel : DependencyObject
    {
        public static readonly DependencyProperty EmailProperty = PropDpEx.Register(nameof(Email));
        public static readonly DependencyProperty PasswordProperty = PropDpEx.Register(nameof(Password));
        public static readonly DependencyProperty UserNameProperty = PropDpEx.Register(nameof(UserName));
        public static readonly DependencyProperty IsLoggedProperty = PropDpEx.Register<bool>(nameof(IsLogged), false);
        public static readonly DependencyProperty NeedConfirmationProperty = PropDpEx.Register<bool>(nameof(NeedConfirmation), false);

        public LicenseDialogViewModel()
        {
            ActivateCommand = new SubjectCommand<object>();
            LogoutCommand = new SubjectCommand<object>();
            ValidateCommand = new SubjectCommand<object>();
            CancelCommand = new SubjectCommand<object>();
        }

        public string Email
        {
            get => (string)GetValue(EmailProperty);
            set => SetValue(EmailProperty, value);
        }

        public string Password
        {
            get => (string)GetValue(PasswordProperty);
            set => SetValue(PasswordProperty, value);
        }

        public string UserName
        {
            get => (string)GetValue(UserNameProperty);
            set => SetValue(UserNameProperty, value);
        }

        /// <summary>
        /// True while an account is signed in, confirmed or not.
        /// </summary>
        public bool IsLogged
        {
            get => (bool)GetValue(IsLoggedProperty);
            set => SetValue(IsLoggedProperty, value);
        }

        /// <summary>
        /// True while the signed-in account still waits for its email to be confirmed.
        /// </summary>
        public bool NeedConfirmation
        {
            get => (bool)GetValue(NeedConfirmationProperty);
            set => SetValue(NeedConfirmationProperty, value);
        }

        public IObservableCommand<object> ActivateCommand { get; }
        public IObservableCommand<object> LogoutCommand { get; }
        public IObservableCommand<object> ValidateCommand { get; }
        public IObservableCommand<object> CancelCommand { get; }

        /// <summary>
        /// Each licence state refreshes the account fields and yields nothing; each command yields
        /// one request: activate with the typed email and password, sign out or validate the
        /// shown email, or cancel.
        /// </summary>
        public IObservable<Results.LicenseDialogViewModel.Result> Start(IObservable<LightLicense> observeLicense)
        {
            var stateObs = observeLicense.Select(lic =>
            {
                IsLogged = lic?.Logged ?? false;
                NeedConfirmation = lic?.LicenseLightState == LicenseLightStates.NeedConfirmation;
                UserName = lic?.UserName;
                if (IsLogged)
                    Email = lic.Email;
                return Results.LicenseDialogViewModel.Result.SkipReturn();
            }, e => e.Log());

            return Results.LicenseDialogViewModel.Result.Merge(
                stateObs,
                CancelCommand.Select(_ => Results.LicenseDialogViewModel.Result.ReturnWithCancel(Unit.Default)),
                LogoutCommand.Select(_ => Results.LicenseDialogViewModel.Result.ReturnWithLogout(Email)),
                ActivateCommand.Select(_ => Results.LicenseDialogViewModel.Result.ReturnWithActivate(new ActivateModel(Email, Password))),
                ValidateCommand.Select(_ => Results.LicenseDialogViewModel.Result.ReturnWithValidate(Email)));
        }
    }
}
