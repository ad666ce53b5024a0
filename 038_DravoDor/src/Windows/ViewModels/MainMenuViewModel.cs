/*
 * Backs the main menu screen. It exposes WPF dependency properties for online state, upgrade
 * availability, license status and the selected video layout, along with subject-backed commands
 * the view binds to. The constructor creates the commands and one layout item per VideoLayouts
 * value, and every item shares the layout command. Start wires the online, version, panel config,
 * permission and license streams into those properties. It then merges every command into one
 * stream of Result values: state updates map to skip results, and user actions map to the matching
 * return. Each license state change or link refresh also rebuilds an encrypted cloud link from the
 * license email.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Windows;
using Ixnotro.Common.Configs;
using Ixnotro.Common.Types;
using Ixnotro.Common.Ui;
using Ixnotro.Common.Utils;
using Ixnotro.Common.Utils.HardwareInfo;
using Ixnotro.Core.Interfaces.Permissions;
using DravoDor.Configs;
using DravoDor.Configs.PanelVideoChannelsConfig;
using UtilsCommon;
using UtilsDisposables;
using UtilsWpf;
using static Loggers.LoggerEx;
using static Loggers.Logger;
using ILicenseManager = ValvoNia.Interfaces.ILicenseManager;
using LightLicense = ValvoNia.Interfaces.Types.LightLicense;
using Result = DravoDor.Results.MainMenuViewModel.Result;
using Update = Updater.Update;

namespace DravoDor.Windows.ViewModels
{
    public class MainMenuViewModel : DependencyObject
    {
        private readonly string _version;
        private readonly string _cloudUriBase;
        private readonly ILicenseManager _licenseManager;
        /// <summary>
        /// Holds the most recent update pushed by the version stream. UpgradeCommand reads it at
        /// press time, so it stays null until a version has arrived.
        /// </summary>
        private Update? _lastUpdater;
        private readonly IObservable<LocationPermissionFlags[]> _obsPermissions;

        public static readonly DependencyProperty HideLicensingProperty = PropDpEx.Register("HideLicensing");
        public static readonly DependencyProperty SelectedLayoutProperty = PropDpEx.Register("SelectedLayout");

        public static readonly DependencyProperty RegisteredProperty = PropDpEx.Register("Registered");
        public static readonly DependencyProperty ValidProperty = PropDpEx.Register("Valid");
        public static readonly DependencyProperty CloudUriProperty = PropDpEx.Register("CloudUri");
        public static readonly DependencyProperty LoadingLayoutProperty = PropDpEx.Register("LoadingLayout");
        public static readonly DependencyProperty HasUpgradeProperty = PropDpEx.Register("HasUpgrade");
        public static readonly DependencyProperty HelpLinkProperty = PropDpEx.Register("HelpLink");
        public static readonly DependencyProperty SelectedLayoutTypeProperty = PropDpEx.Register("SelectedLayoutType");
        public static readonly DependencyProperty IsOnlineProperty = PropDpEx.Register("IsOnline");
        /// <summary>
        /// Defaults to true, so the settings entry stays available until the first permission array
        /// arrives. It becomes false only when that array is empty.
        /// </summary>
        public static readonly DependencyProperty HasSettingsProperty = PropDpEx.Register<bool>("HasSettings", true);

        private void Match(Update? upgrade,
            Unit license,
            Unit settings,
            VideoLayouts setLayout,
            Unit SetCustomLayout,
            Unit chooseLanguage,
            Unit showInfo)
        {
        }

        public bool IsOnline
        {
            get => (bool) GetValue(IsOnlineProperty);
            set => SetValue(IsOnlineProperty, value);
        }

        public VideoLayoutsTypes SelectedLayoutType
        {
            get => (VideoLayoutsTypes) GetValue(SelectedLayoutTypeProperty);
            set => SetValue(SelectedLayoutTypeProperty, value);
        }

        public object HelpLink
        {
            get => GetValue(HelpLinkProperty);
            set => SetValue(HelpLinkProperty, value);
        }

        public bool HasUpgrade
        {
            get => (bool) GetValue(HasUpgradeProperty);
            set => SetValue(HasUpgradeProperty, value);
        }

        public bool LoadingLayout
        {
            get => (bool) GetValue(LoadingLayoutProperty);
            set => SetValue(LoadingLayoutProperty, value);
        }

        public bool HideLicensing
        {
            get => (bool) GetValue(HideLicensingProperty);
            set => SetValue(HideLicensingProperty, value);
        }

        public VideoLayouts SelectedLayout
        {
            get => (VideoLayouts) GetValue(SelectedLayoutProperty);
            set => SetValue(SelectedLayoutProperty, value);
        }

        public bool Registered
        {
            get => (bool) GetValue(RegisteredProperty);
            set => SetValue(RegisteredProperty, value);
        }

        public bool Valid
        {
            get => (bool) GetValue(ValidProperty);
            set => SetValue(ValidProperty, value);
        }

        public string CloudUri
        {
            get => (string) GetValue(CloudUriProperty);
            set => SetValue(CloudUriProperty, value);
        }

        public bool HasSettings
        {
            get => (bool) GetValue(HasSettingsProperty);
            set => SetValue(HasSettingsProperty, value);
        }

        public CpuUsageViewModel CpuUsageViewModel { get; }

        public IObservableCommand<object?> UpgradeCommand { get; }
        public IObservableCommand<object?> UpdateUriCommand { get; }
        public IObservableCommand<object?> ActivateLicenseCommand { get; }
        public IObservableCommand<object?> ShowGlobalSettingsCommand { get; }
        public IObservableCommand<object?> ShowChooseCommand { get; }
        public IObservableCommand<VideoLayouts> SetVideoLayoutCommand { get; }
        public IObservableCommand<object?> SetCustomLayoutCommand { get; }
        public IObservableCommand<object?> ShowInfoCommand { get; }

        public ICollection<LayoutItemViewModel> Layouts { get; }
        public CustomLayoutViewModel CustomLayout { get; }

        public MainMenuViewModel(string version,
            IHardwareInfo ihwInfo,
            IObservable<LocationPermissionFlags[]> obsPermissions,
            ILicenseManager licManager)
        {
            CpuUsageViewModel = new CpuUsageViewModel(ihwInfo);

            // The base address is read once here. UpdateLicenseState appends the encrypted query
            // to it on every license refresh.
            _cloudUriBase = (string) (Application.Current.TryFindResource("CloudBaseUriLicense") ?? "");
            _obsPermissions = obsPermissions;

            HelpLink = Application.Current.TryFindResource("HelpIndexLink");

            // The commands are created before Layouts below, because each layout item is handed
            // SetVideoLayoutCommand.
            SetVideoLayoutCommand = new SubjectCommand<VideoLayouts>();
            SetCustomLayoutCommand = new SubjectCommand<object?>();
            ActivateLicenseCommand = new SubjectCommand<object?>();
            ShowGlobalSettingsCommand = new SubjectCommand<object?>();
            ShowChooseCommand = new SubjectCommand<object?>();
            ShowInfoCommand = new SubjectCommand<object?>();
            UpdateUriCommand = new SubjectCommand<object?>();
            UpgradeCommand = new SubjectCommand<object?>();

            _version = version;
            _licenseManager = licManager;

            // Builds one item per enum value in value order, as Enum.GetValues returns them. All
            // items push into the same command, so choosing any layout ends up as a single
            // ReturnWithSetLayout result.
            Layouts =
                new List<LayoutItemViewModel>(
                    Enum.GetValues(typeof(VideoLayouts))
                        .OfType<VideoLayouts>()
                        .Select(it => new LayoutItemViewModel(it, SetVideoLayoutCommand)));
            CustomLayout = new CustomLayoutViewModel();
        }

        /// <summary>
        /// Returns the merged result stream. CPU monitoring and the permissions subscription start
        /// immediately, while the other pipelines only run as part of the returned stream. Each
        /// pipeline logs its errors through Log.
        /// </summary>
        internal IObservable<Result> Start(IObservable<bool> obsIsOnline,
            IObservable<Update> obsNewVersion,
            IObservable<VideoPanelConfigModel> obsPanelConfig)
        {
            // Collects the resources created by this call. FinallySafe disposes all of them
            // together when the merged stream ends.
            var d = new CompositeTrack();

            d.Add(CpuUsageViewModel.Start());

            var isOnline = obsIsOnline
                .DoSafe(i =>
                 {
                     IsOnline = i;
                 },
                    e => Log(e));

            var newVersion = obsNewVersion
                .DoSafe(upd =>
                    {
                        _lastUpdater = upd;
                        // A null update, or one whose Version is null, gives false. With _version
                        // "2.0", an update versioned "2.1" gives true and "2.0" gives false. The
                        // check is plain string inequality, so a lower version also counts as an
                        // upgrade.
                        HasUpgrade = upd?.Version is { } v && v != _version;
                    },
                    e => Log(e));

            // This subscription is registered with d rather than merged, so it updates HasSettings
            // even if nobody subscribes to the result stream.
            _obsPermissions.Subscribe(p =>
                {
                    HasSettings = p.Any();
                },
                e => Log(e), d);

            // The config manager is tracked by d so it is released with the stream. ObserveOnSafe
            // captures the context current when Start runs, so Start must be called on the UI
            // thread for these dependency property writes to land there.
            var obsVprop = d.AddNew(VideoPanelConfigManager.Get())
                .ObserveConfig
                .Select(i => i.Current)
                .ObserveOnSafe(SynchronizationContext.Current);

            var professionalProp = obsVprop
                .DoSafe(it =>
                    { 
                        SelectedLayoutType = it.VideoPanelsType;
                        SelectedLayout = it.Layout;
                    }, 
                    e => Log(e));

            var customChangeProp = obsPanelConfig
                .DoSafe(c =>
                {
                    // A fresh LayoutInf is assigned for each config. For example, CustomColumns 3
                    // and CustomRows 2 give a 3 by 2 custom grid.
                    CustomLayout.Layout = new LayoutInf
                    {
                        Columns = c.CustomColumns,
                        Rows = c.CustomRows
                    };
                },
                    e => Log(e));

            // Shared by the two license pipelines. It is null until the first license state
            // arrives, so earlier UpdateUriCommand presses are filtered out.
            LightLicense? lastState = null;
            var emailResult = UpdateUriCommand
                .Where(_ => lastState != null)
                .DoSafe(_ => UpdateLicenseState(lastState!),
                    e => Log(e));

            var licenseResult = _licenseManager.ObserveLicenseState
                .ObserveOnSafe(SynchronizationContext.Current)
                .DoSafe(state =>
                {
                    // The state is stored before UpdateLicenseState runs, so a later refresh
                    // through UpdateUriCommand rebuilds the link from this same state.
                    lastState = state;
                    Loggers.LoggerEx.LogDebug1($"Main menu. is logged: {state.Logged}");
                }, e => Log(e))
                .DoSafe(UpdateLicenseState,
                    e => Log(e))
                .Select(_ => Result.SkipReturn());


            // Merging keeps every pipeline alive under one subscription. Streams that only update
            // properties map to SkipReturn, while commands map to the return the caller acts on.
            // The upgrade return carries _lastUpdater as it is at press time.
            return Result.Merge(
                    isOnline.Select(_ => Result.SkipReturn()),
                    newVersion.Select(_ => Result.SkipReturn()),
                    UpgradeCommand.Select(_ => Result.ReturnWithUpgrade(_lastUpdater)),
                    emailResult.Select(_ => Result.SkipReturn()),
                    ShowInfoCommand.Select(_ => Result.ReturnWithShowInfo(Unit.Default)),
                    ShowChooseCommand.Select(_ => Result.ReturnWithChooseLanguage(Unit.Default)),
                    professionalProp.Select(_ => Result.SkipReturn()),
                    customChangeProp.Select(_ => Result.SkipReturn()),
                    SetVideoLayoutCommand.Select(Result.ReturnWithSetLayout),
                    SetCustomLayoutCommand.Select(i => Result.ReturnWithSetCustomLayout(Unit.Default)),
                    licenseResult,
                    ActivateLicenseCommand.Select(_ => Result.ReturnWithLicense(Unit.Default)),
                    ShowGlobalSettingsCommand.Select(_ => Result.ReturnWithSettings(Unit.Default)))
                .FinallySafe(d.Dispose,
                    e => Log(e));
        }

        /// <summary>
        /// Rebuilds CloudUri from the license email and then copies the license flags into the
        /// bound properties. It is called on every license change and on every link refresh
        /// request.
        /// </summary>
        private void UpdateLicenseState(LightLicense state)
        {
            // Seconds since the Unix epoch, truncated to int. The same nonce feeds the key
            // derivation and is sent in the query, so both sides share one value.
            var nonce = ((int) DateTime.UtcNow.GetPosix());
            var creds = new Creds {Email = state.Email, Password = Globals.Password};
            var json = creds.SerializeJson()!;
            var keyM = $"{nonce}{"<ENCRYPTION_KEY>"}";
            var md5 = MD5.Create();
            // The MD5 digest of nonce plus the fixed text gives a 16-byte key. That key changes
            // every second because the nonce does.
            var key = md5.ComputeHash(Encoding.ASCII.GetBytes(keyM));
            // The AES output is escaped so it can sit in the h query parameter without breaking
            // the URL.
            var secret = Uri.EscapeDataString(AesCryptEx.EncryptAes(json, key));
            CloudUri = $"{_cloudUriBase}?h={secret}&nonce={nonce}";

            // These flags are set after the link is built, so the view sees the new link and the
            // new flags from the same state.
            HideLicensing = state.Hide;
            Registered = state.Logged;
            Valid = state.Valid;
        }
    }
}
