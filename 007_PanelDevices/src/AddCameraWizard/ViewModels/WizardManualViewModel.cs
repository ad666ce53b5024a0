using System;
using System.Reactive.Linq;
using System.Windows;
using PanelDevices.AddCameraWizard.Models;
using PanelDevices.Config;
using Garlebex.NetworkUtilities;
using Loggers;
using UtilsCommon;
using UtilsDisposables;
using UtilsWpf;
using Result = PanelDevices.Results.WizardManualViewModel.Result;

namespace PanelDevices.AddCameraWizard.ViewModels
{
    /// <summary>
    /// Manual page of the wizard: the user types the whole stream address, with an optional login
    /// and name; the device is kept as a plain stream address.
    /// </summary>
    internal class WizardManualViewModel : DependencyObject
    {
        public static readonly DependencyProperty UriProperty = PropDpEx.Register("Uri", "");
        public static readonly DependencyProperty UserNameProperty = PropDpEx.Register("UserName", "");
        public static readonly DependencyProperty PasswordProperty = PropDpEx.Register("Password", "");
        public static readonly DependencyProperty DeviceNameProperty = PropDpEx.Register("DeviceName", "");
        public static readonly DependencyProperty UriHasStreamProperty = PropDpEx.Register<bool?>("UriHasStream", null);

        public string Uri
        {
            get => (string) GetValue(UriProperty);
            set => SetValue(UriProperty, value);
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

        public string DeviceName
        {
            get => (string) GetValue(DeviceNameProperty);
            set => SetValue(DeviceNameProperty, value);
        }

        /// <summary>
        /// Null until the first stream check of the address has answered.
        /// </summary>
        public bool? UriHasStream
        {
            get => (bool?) GetValue(UriHasStreamProperty);
            set => SetValue(UriHasStreamProperty, value);
        }

        /// <summary>
        /// Every edit of the address or the login asks for a new check of the address.
        /// </summary>
        public IObservable<Result> Start(IObservable<bool> obsUriHasStream)
        {
            var hasStream = obsUriHasStream.DoSafe(b => UriHasStream = b, e => e.Log());
            var changed = Observable.Merge(
                    this.FromDependencyProperty<string>(UriProperty),
                    this.FromDependencyProperty<string>(UserNameProperty),
                    this.FromDependencyProperty<string>(PasswordProperty))
                .Select(_ => Result.ReturnWithCheckUri(Uri ?? ""), e => e.Log());

            return Result.Merge(hasStream.Select(_ => Result.SkipReturn()), changed);
        }

        public ManualDeviceConfigModel GetUri()
        {
            var uri = (Uri ?? "").Trim();
            return new SimpleUriManualDeviceConfigModel(Guid.NewGuid(), DateTime.UtcNow,
                DeviceNameUtil.GetDeviceName(DeviceName, uri.NormalizeUriWithAtInPassword()), uri, UserName, Password);
        }
    }
}
