using System;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Windows;
using BrandContract;
using DiscoveryManagerProxy;
using Ixnotro.Common.Types;
using Ixnotro.Common.Ui.Control;
using Ixnotro.Common.Ui.Control.Dialogs;
using Ixnotro.Common.Ui.Interfaces;
using Loggers;
using PanelDevices.AddCameraWizard;
using PanelDevices.Config;
using PanelDevices.Results;
using PanelDevices.Views;
using PanelDevices.Views.Controls;
using UtilsCommon;
using UtilsDisposables;
using PanelDevicesViewModels = PanelDevices.ViewModels.PanelDevicesViewModels;

namespace PanelDevices
{
    public partial class PanelDevicesPresenter
    {
        /// <summary>
        /// Shows the device panel and feeds it the manual devices of the panel config, the
        /// webcams of this machine and the ONVIF devices of the discovery plug-in. Runs until the
        /// subscription ends, which closes the panel and any dialog it opened.
        /// </summary>
        public IObservable<Results.PanelDevicesPresenter.Result> Start(IContentPresenter pres)
        {
            var track = new CompositeTrack();
            var factory = track.AddNew(new DiscoveryFactory());
            var discovery = track.AddNew(factory.CreateDiscoveryManager());
            var devConf = track.AddNew(DevicePanelConfigManager.Get());
            var noSignalTimeout = (int) ServiceResourceLoader.InitServiceResources().ResourceDictionary["NoSignalTimeout"];

            var subjClose = new Subject<Unit>();
            track.Add(Disposable.Create(() => subjClose.OnNext(Unit.Default)));

            var vm = new PanelDevicesViewModels();
            track.Add(pres.ShowView(new PanelDevicesView { DataContext = vm }));

            var res = vm.Start(
                    devConf.ObserveConfig.Select(it => it.Current.ManualDevices).ObserveOnSafe(_ctx),
                    _webManager.ObserveWebCams(TimeSpan.FromSeconds(5)).ObserveOnSafe(_ctx),
                    discovery.ObserveDevices.ObserveOnSafe(_ctx),
                    _observeChannelsManagementPermission.ObserveOnSafe(_ctx))
                .Select(it => it.Match(
                    _ => new CameraWizardPresenter(_ctx).Start(pres, subjClose)
                        .Select(r => r.Match(PanelResults.Result.ReturnWithCancel, dev =>
                        {
                            devConf.AddManualDevice(dev);
                            return PanelResults.Result.SkipReturn();
                        }), e => e.Log()),
                    _ => ShowTips(pres, new InfoDialog
                    {
                        Caption = Application.Current.TryFindResource("Resolution")?.ToString(),
                        Info = Application.Current.TryFindResource("ResolutionTips")?.ToString(),
                    }),
                    _ => ShowTips(pres, new InfoContentDialog
                    {
                        Caption = Application.Current.TryFindResource("VideoDeviceUri")?.ToString(),
                        InfoContent = new NoVideoTooltipControl(),
                    }),
                    dev => dev.CameraType == CameraTypes.Onvif
                        ? AddOnvifChannel(dev, pres, noSignalTimeout, subjClose)
                        : AddChannel(dev, noSignalTimeout),
                    id =>
                    {
                        devConf.RemoveManual(id);
                        return Observable.Return(PanelResults.Result.SkipReturn());
                    },
                    _ =>
                    {
                        discovery.Refresh();
                        return Observable.Return(PanelResults.Result.SkipReturn());
                    }), e => e.Log())
                .Merge();

            return Results.PanelDevicesPresenter.Result
                .Merge(res.Select(_ => Results.PanelDevicesPresenter.Result.SkipReturn()))
                .FinallySafe(track.Dispose, e => e.Log());
        }

        private IObservable<PanelResults.Result> AddChannel(VideoDeviceModel dev, int noSignalTimeout)
        {
            _engine.CreateNewChannel(CreateConfigModel(dev, noSignalTimeout));
            return Observable.Return(PanelResults.Result.SkipReturn());
        }

        private static IObservable<PanelResults.Result> ShowTips(IContentPresenter pres, DialogWindow dlg)
        {
            pres.Show(dlg, true, false);
            return Observable.Return(PanelResults.Result.SkipReturn());
        }
    }
}
