using System;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using System.Threading;
using System.Windows;
using DiscoveryManagerContract;
using Ixnotro.Common.Types;
using Loggers;
using UtilsCommon;
using UtilsDisposables;
using UtilsWpf;
using Result = PanelDevices.Results.OnvifChannelDialogViewModel.Result;

namespace PanelDevices.AddOnvifChannelDialog
{
    /// <summary>
    /// Lists the profiles an ONVIF device reports and lets the user pick one, enter a login when
    /// the device asks for it, or query the device again.
    /// </summary>
    internal class OnvifChannelDialogViewModel : DependencyObject
    {
        public static readonly DependencyProperty ProfilesProperty = PropDpEx.Register("Profiles");
        public static readonly DependencyProperty SelectedProperty = PropDpEx.Register("Selected");
        public static readonly DependencyProperty UserNameProperty = PropDpEx.Register("UserName", "");
        public static readonly DependencyProperty PasswordProperty = PropDpEx.Register("Password", "");
        public static readonly DependencyProperty LoadingProperty = PropDpEx.Register<bool>("Loading", true);
        public static readonly DependencyProperty CredentialsRequiredProperty = PropDpEx.Register<bool>("CredentialsRequired", false);
        public static readonly DependencyProperty ErrorProperty = PropDpEx.Register("Error");

        public IOnvifProfileModel[] Profiles
        {
            get => (IOnvifProfileModel[]) GetValue(ProfilesProperty);
            set => SetValue(ProfilesProperty, value);
        }

        public IOnvifProfileModel Selected
        {
            get => (IOnvifProfileModel) GetValue(SelectedProperty);
            set => SetValue(SelectedProperty, value);
        }

        public string UserName
        {
            get => (string) GetValue(UserNameProperty);
            set => SetValue(UserNameProperty, value);
        }

        public string Password
        {
            get => (string) GetValue(PasswordProperty);
            set => SetValue(PasswordProperty, value);
        }

        public bool Loading
        {
            get => (bool) GetValue(LoadingProperty);
            set => SetValue(LoadingProperty, value);
        }

        public bool CredentialsRequired
        {
            get => (bool) GetValue(CredentialsRequiredProperty);
            set => SetValue(CredentialsRequiredProperty, value);
        }

        public string Error
        {
            get => (string) GetValue(ErrorProperty);
            set => SetValue(ErrorProperty, value);
        }

        public IObservableCommand<object> CancelCommand { get; } = new SubjectCommand<object>();
        public IObservableCommand<object> SelectCommand { get; } = new SubjectCommand<object>();
        public IObservableCommand<object> SetCredentialsCommand { get; } = new SubjectCommand<object>();
        public IObservableCommand<object> RefreshCommand { get; } = new SubjectCommand<object>();

        /// <summary>
        /// Device answers arrive on other threads and are shown on the calling thread's context,
        /// so Start must be called on the UI thread. A failed query gives a null profile list.
        /// </summary>
        public IObservable<Result> Start(IObservable<IOnvifProfileModel[]> observeProfiles,
            IObservable<bool> observeCredentialsRequest, IObservable<string> observeErrors)
        {
            var ctx = SynchronizationContext.Current;
            var profiles = observeProfiles.ObserveOnSafe(ctx).DoSafe(it =>
            {
                Profiles = it ?? new IOnvifProfileModel[0];
                Selected = Profiles.FirstOrDefault();
                Loading = false;
            }, e => e.Log());
            var credsRequest = observeCredentialsRequest.ObserveOnSafe(ctx)
                .DoSafe(it => CredentialsRequired = it, e => e.Log());
            var errors = observeErrors.ObserveOnSafe(ctx).DoSafe(it => Error = it, e => e.Log());

            return Result.Merge(
                profiles.Select(_ => Result.SkipReturn()),
                credsRequest.Select(_ => Result.SkipReturn()),
                errors.Select(_ => Result.SkipReturn()),
                CancelCommand.Select(_ => Result.ReturnWithCancel(Unit.Default)),
                SelectCommand.Where(_ => Selected != null).Select(_ =>
                    Result.ReturnWithSelectProfile(new OnvifDeviceInfoModel(Selected, new Credentials(UserName, Password)))),
                SetCredentialsCommand.Select(_ =>
                {
                    Loading = true;
                    Error = null;
                    return Result.ReturnWithSetCredentials(new Credentials(UserName, Password));
                }),
                RefreshCommand.Select(_ =>
                {
                    Loading = true;
                    Error = null;
                    return Result.ReturnWithRefresh(Unit.Default);
                }));
        }
    }
}
