/*
 * Builds the state-info view inside the main window and connects it to the service over IPC. It
 * waits for a readiness signal, which comes immediately if the service is running and after 4 s
 * otherwise. It then feeds four service streams, each gated on the first Ready value, into the
 * view model. Settings requests from the view model go back to the service with the window handle
 * attached. The service is also asked to push changes and permissions. The returned composite owns
 * the IPC host and all subscriptions.
 */
using System;
using UtilsDisposables;
using System.Reactive.Threading.Tasks;
using System.Windows;
using Ixnotro.StateInfo.ViewModles;
using System.Reactive.Linq;
using System.Threading;
using System.Reactive;
using ServiceTool;
using UtilsCommon;
using System.Reactive.Concurrency;
using System.Reactive.Subjects;

namespace Ixnotro.StateInfo
{
    class StateInfoPresenter
    {

        public IDisposable Start(MainWindow wnd, int brandId, string brandName)
        {
            var disp = new CompositeTrack();
            var c = new Views.StateInfoControl();
            try
            {
                wnd.SetResourceReference(Window.TitleProperty, "TStateInfo");
                var vm = new ViewModles.StateInfoViewModel(brandName);
                c.DataContext = vm;
                wnd.mainPanel.Content = c;
                wnd.Show();

                // IPC callbacks and the ready delay are marshalled onto the UI thread through this
                // scheduler.
                var f = new SynchronizationContextScheduler(SynchronizationContext.Current);
                // The IPC client is keyed by the numeric brand id as a string, while the service
                // check uses the brand name.
                var stateInfoClient = disp.AddNew(new ServiceHost(f, brandId.ToString()));
                // ReplaySubject with buffer 1 keeps the signal from the else branch, which fires
                // before anyone subscribes below.
                var subjReady = new ReplaySubject<Unit>(1);

                if (!ServiceUtil.ServiceExistAndRunning(brandName))
                {
                    Loggers.LoggerEx.LogDebug1("Service not running wait");
                    // A single tick after 4 s stands in for readiness when the service was not yet
                    // running.
                    Observable.Interval(TimeSpan.FromSeconds(4)).Take(1).ObserveOn(SynchronizationContext.Current)
                        .Subscribe((_) => subjReady.OnNext(Unit.Default), e => Loggers.LoggerEx.Log(e), disp);
                }
                else
                {
                    subjReady.OnNext(Unit.Default);
                }

                subjReady.Subscribe(__ =>
                {
                    Loggers.LoggerEx.Log("Service running. PrepareUI");
                    var readyObs = stateInfoClient.ObserveReady;

                    // Each pipeline waits for the first Ready value and then switches to the
                    // service stream through Concat, so the view model sees nothing before the
                    // service is ready.
                    IObservable<bool> pc = readyObs.Take(1).Select(_ => stateInfoClient.ObserveIsUiPassword, e => Loggers.LoggerEx.Log(e)).Concat().ObserveOnSafe(SynchronizationContext.Current);
                    IObservable<Service.Contract.ChannelStateInf[]> ci = readyObs.Take(1).Select(_ => stateInfoClient.ObserveCollectionInoChanged, e => Loggers.LoggerEx.Log(e)).Concat().ObserveOnSafe(SynchronizationContext.Current);
                    IObservable<uint> infloc = readyObs.Take(1).Select(_ => stateInfoClient.ObserveInfoLocationPermissions, e => Loggers.LoggerEx.Log(e)).Concat().ObserveOnSafe(SynchronizationContext.Current);
                    IObservable<bool> l = readyObs.Take(1).Select(_ => stateInfoClient.ObserveIsOnline, e => Loggers.LoggerEx.Log(e)).Concat().ObserveOnSafe(SynchronizationContext.Current);

                    vm.Start(pc, ci, infloc, l).Subscribe(i =>
                {
                    // Only the settings case is handled here: the request is stamped with this
                    // window's handle and sent to the service.
                    i.Match(sett =>
                    {
                        // The window was already shown above, so WindowInteropHelper returns a
                        // created handle here rather than zero.
                        sett.Hwnd = new System.Windows.Interop.WindowInteropHelper(wnd).Handle.ToInt64();
                        stateInfoClient.SendInfoRequestSettings(sett);
                        return Unit.Default;
                    });
                }, e => Loggers.LoggerEx.Log(e), disp);

                    // This subscription is made after vm.Start has subscribed its pipelines, so
                    // data the service sends in reply to these requests reaches subscribers that
                    // already exist.
                    readyObs.Take(1).Subscribe(_ =>
                 {
                     Loggers.LoggerEx.Log("Ask to send changes");
                     stateInfoClient.SendAskChanges(true);
                     stateInfoClient.SendAskPermissions(true);
                 }, e => Loggers.LoggerEx.Log(e), disp);


                }, e => Loggers.LoggerEx.Log(e), disp);

            }
            catch (Exception ex)
            {
                // Errors during setup are only logged; disp is still returned with whatever was
                // added, so the caller can dispose it.
                Loggers.LoggerEx.Log(ex);
            }


            return disp;
        }

    }
}
