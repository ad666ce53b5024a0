using System;
using System.Linq;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Windows;
using DiscoveryManagerContract;
using DiscoveryManagerProxy;
using Ixnotro.Common.Types;
using Ixnotro.Common.Ui.Control;
using Ixnotro.Common.Ui.Interfaces;
using Loggers;
using PanelDevices.AddOnvifChannelDialog.Views;
using UtilsCommon;
using UtilsDisposables;
using UtilsWpf;
using Result = PanelDevices.Results.OnvifChannelDialogPresenter.Result;

namespace PanelDevices.AddOnvifChannelDialog
{
    /// <summary>
    /// Asks an ONVIF device for its profiles through the discovery plug-in and returns the
    /// profile the user picks, with the login that reached it.
    /// </summary>
    internal class OnvifChannelDialogPresenter
    {
        private readonly IScheduler _ctx;

        public OnvifChannelDialogPresenter(IScheduler ctx)
        {
            _ctx = ctx;
        }

        /// <summary>
        /// The first of pick, cancel, dialog close or external close ends the stream and closes
        /// the dialog.
        /// </summary>
        public IObservable<Result> Start(IContentPresenter pres, VideoDeviceModel dev, IObservable<Unit> obsClose)
        {
            var track = new CompositeTrack();
            var creds = dev.PlaybackModel.Credentials;
            var factory = track.AddNew(new DiscoveryFactory());
            var manager = factory.CreateOnvifManager(ToOnvif(creds));
            var uris = ((OnvifPlaybackModel) dev.PlaybackModel).Uris.Select(u => new Uri(u)).ToArray();

            var vm = new OnvifChannelDialogViewModel
            {
                UserName = creds?.UserName ?? "",
                Password = creds?.Password ?? ""
            };
            var dlg = new DialogWindow
            {
                Width = 450,
                SizeToContent = SizeToContent.Height,
                Content = new OnvifChannelDialogView { DataContext = vm },
                Title = dev.Name,
            };
            pres.Show(dlg, true, false);
            track.Add(Disposable.Create(() => pres.Close(dlg, null)));

            // Each refresh replaces the running profile query with a new one.
            var subjRefresh = new BehaviorSubject<Unit>(Unit.Default);
            var profiles = subjRefresh.Select(_ => manager.ObserveProfiles(uris, dev.Name, "")).Switch();

            var r = vm.Start(profiles, manager.ObserveCredentialsRequest, manager.ObserveErrors)
                .Select(it => it.Match(
                    Result.ReturnWithCancel,
                    Result.ReturnWithSelectProfile,
                    c =>
                    {
                        manager.SetCredentials(ToOnvif(c));
                        return Result.SkipReturn();
                    },
                    _ =>
                    {
                        subjRefresh.OnNext(Unit.Default);
                        return Result.SkipReturn();
                    }), e => e.Log());

            return Result.Merge(
                    dlg.ObserveClosed().Select(_ => Result.ReturnWithCancel(Unit.Default)),
                    r,
                    obsClose.Select(_ => Result.ReturnWithCancel(Unit.Default)))
                .Take(1)
                .FinallySafe(track.Dispose, e => e.Log());
        }

        private static OnvifCredentials ToOnvif(Credentials creds) =>
            new OnvifCredentials { UserName = creds?.UserName, Password = creds?.Password };
    }
}
