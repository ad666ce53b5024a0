using System;
using System.Linq;
using System.Reactive.Linq;
using System.Windows;
using Ixnotro.Common.Types;
using Ixnotro.Common.Utils.CameraWizard;
using PanelDevices.AddCameraWizard.Models;
using PanelDevices.AddCameraWizard.ViewModels.AdditionInfo;
using PanelDevices.AddCameraWizard.ViewModels.CameraMatch;
using PanelDevices.AddCameraWizard.ViewModels.IpAddressMatch;
using PanelDevices.AddCameraWizard.ViewModels.UriSelector;
using PanelDevices.Config;
using Loggers;
using UtilsCommon;
using UtilsDisposables;
using UtilsWpf;
using Result = PanelDevices.Results.WizardAutoViewModel.Result;

namespace PanelDevices.AddCameraWizard.ViewModels
{
    /// <summary>
    /// Wizard page that builds the stream address from the chosen camera address, camera model,
    /// login and the extra fields (channel, width, height) the model's patterns need.
    /// </summary>
    internal class WizardAutoViewModel : DependencyObject
    {
        public static readonly DependencyProperty UserNameProperty = PropDpEx.Register("UserName", "");
        public static readonly DependencyProperty PasswordProperty = PropDpEx.Register("Password", "");
        public static readonly DependencyProperty DeviceNameProperty = PropDpEx.Register("DeviceName", "");
        public static readonly DependencyProperty UriHasStreamProperty = PropDpEx.Register<bool?>("UriHasStream", null);

        public IpAddressMatchViewModel IpAddressMatchViewModel { get; } = new IpAddressMatchViewModel();
        public CameraMatchViewModel CameraMatchViewModel { get; }
        public AdditionInfoViewModel AdditionInfoViewModel { get; } = new AdditionInfoViewModel();
        public UriSelectorViewModel UriSelectorViewModel { get; } = new UriSelectorViewModel();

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

        public bool? UriHasStream
        {
            get => (bool?) GetValue(UriHasStreamProperty);
            set => SetValue(UriHasStreamProperty, value);
        }

        private string _ip = "";

        public WizardAutoViewModel(string camXml)
        {
            CameraMatchViewModel = new CameraMatchViewModel(camXml);
        }

        /// <summary>
        /// A new camera model refills the address rows; any change of address, login, extra
        /// fields or chosen row asks for a check of the chosen row's address.
        /// </summary>
        public IObservable<Result> Start(IObservable<bool> obsUriHasStream, IObservable<IpAddressViewModel[]> obsAddresses)
        {
            var hasStream = obsUriHasStream.DoSafe(b => UriHasStream = b, e => e.Log());

            var ip = IpAddressMatchViewModel.Start(obsAddresses)
                .DoSafe(it => _ip = it, e => e.Log())
                .Publish()
                .RefCount();

            var creds = Observable.Merge(
                    this.FromDependencyProperty<string>(UserNameProperty),
                    this.FromDependencyProperty<string>(PasswordProperty))
                .Select(_ => new Credentials(UserName, Password));

            var patterns = CameraMatchViewModel.Start()
                .DoSafe(it =>
                {
                    AdditionInfoViewModel.SelectPatterns(it);
                    UriSelectorViewModel.SetPatterns(_ip, it, new Credentials(UserName, Password),
                        AdditionInfoViewModel.Channel, AdditionInfoViewModel.Width, AdditionInfoViewModel.Height);
                    UriSelectorViewModel.Selected = UriSelectorViewModel.Uris.FirstOrDefault();
                }, e => e.Log());

            var info = AdditionInfoViewModel.Start()
                .DoSafe(it => UriSelectorViewModel.SetInfo(it.Channel, it.Width, it.Height), e => e.Log());

            var selected = UriSelectorViewModel.Start(ip, creds);

            // The rows are updated by the streams above before the check reads the chosen row.
            var check = Observable.Merge(
                    ip.Select(_ => 0),
                    creds.Select(_ => 0),
                    patterns.Select(_ => 0),
                    info.Select(_ => 0),
                    selected.Select(_ => 0))
                .Where(_ => UriSelectorViewModel.Selected != null)
                .Select(_ => Result.ReturnWithCheckUri(UriSelectorViewModel.Selected.Text), e => e.Log());

            return Result.Merge(hasStream.Select(_ => Result.SkipReturn()), check);
        }

        /// <summary>
        /// The device keeps the pattern of the chosen row with the address and extra fields, so
        /// its stream address is rebuilt from them when played.
        /// </summary>
        public ManualDeviceConfigModel GetUri()
        {
            var row = UriSelectorViewModel.Selected;
            var pattern = row.Model;
            var data = new PatternData(pattern.Prefix, row.Ip, pattern.Port ?? 0, pattern.Uri,
                AdditionInfoViewModel.Width, AdditionInfoViewModel.Height, AdditionInfoViewModel.Channel);
            return new PatternUriManualDeviceConfigModel(Guid.NewGuid(), DateTime.UtcNow,
                DeviceNameUtil.GetDeviceName(DeviceName, row.Text), data, UserName, Password);
        }
    }
}
