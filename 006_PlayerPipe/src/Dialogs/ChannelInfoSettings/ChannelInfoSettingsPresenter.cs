/*
 * Shows a channel settings dialog and returns an observable of presenter results. The first
 * playback config decides which view model runs: a webcam view model when the device offers more
 * than one resolution, otherwise a common one. The view model's results are matched one by one. A
 * finished edit builds a ChannelInfoModel and sends it to the settings host. Resolution and
 * address requests open modal dialogs, whose choices go back to the view model through subjects or
 * to the host. Closing the window yields a cancel result, and teardown closes the window.
 */
using System;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Reactive.Threading.Tasks;
using System.Threading;
using System.Windows;
using Ixnotro.Common.Ui;
using Ixnotro.Common.Ui.Control;
using Ixnotro.Common.Ui.Control.Dialogs;
using Ixnotro.Common.Ui.Interfaces;
using Ixnotro.Common.Utils;
using Ixnotro.Common.Utils.DevicesManagement;
using Loggers;
using Ixnotro.Core.Configs.PlayBack;
using Ixnotro.Common.Types;
using Player.Contracts;
using Player.Pipe.Dialogs.ChannelInfoSettings;
using Player.Pipe.Dialogs.ChannelInfoSettings.Controls;
using Player.Pipe.Dialogs.ChannelInfoSettings.Models;
using Player.Pipe.Dialogs.ChannelInfoSettings.ViewModels;
using UtilsCommon;
using UtilsDisposables;
using UtilsWpf;
using Application = System.Windows.Application;
using DialogWindow = Ixnotro.Common.Ui.Control.DialogWindow;
using IContentPresenter = Ixnotro.Common.Ui.Interfaces.IContentPresenter;
using Result = Player.Results.ChannelInfoSettingsPresenter.Result;

namespace Player.Pipe.Dialogs.ChannelInfoSettings
{
    public class ChannelInfoSettingsPresenter
    {
        /// <summary>
        /// Passed to whichever view model Start creates.
        /// </summary>
        private readonly string _channelId;

        private void Match(Unit done, Unit cancel)
        {

        }

        /// <summary>
        /// Only stores the id; no UI is created until Start's result is subscribed.
        /// </summary>
        public ChannelInfoSettingsPresenter(string channelId)
        {
            _channelId = channelId;
        }

        /// <summary>
        /// Building the pipeline shows nothing. The dialog is created and shown inside the Select
        /// on the first playback config, so it appears only once the returned observable is
        /// subscribed and that config arrives.
        /// </summary>
        public IObservable<Result> Start(IContentPresenter iPresenter, IObservable<int> obsOriginResolution, IObservable<string> observeStreamUri, ISettingsManagerHost serviceHost, IObservable<string> observeName, IObservable<PlaybackConfigModel> observePlayback)
        {
            LoggerEx.LogDebug1($"{Environment.NewLine} ChannelInfo presenter start{Environment.NewLine}");

            // Upper bound for the common resolution chooser. It starts at 144 and is replaced by
            // each origin resolution value, but only while retOptions, which is built on
            // obsOriginResolutionProp, is subscribed.
            var origin = 144;
            var obsOriginResolutionProp = obsOriginResolution.DoSafe(i =>
            {
                origin = i;
            }, e => e.Log());
            // SynchronizationContext.Current is captured when Start is called, so names and
            // configs are delivered on the caller's context, normally the UI thread.
            var obsName = observeName.ObserveOnSafe(SynchronizationContext.Current);
            var obsPlayback = observePlayback.ObserveOnSafe(SynchronizationContext.Current);
            // Disposed in the finally block when the returned sequence ends, with any error
            // logged.
            var disp = new CompositeTrack();


            var dialogWindow = new DialogWindow();
            dialogWindow.Title = Application.Current.TryFindResource("Channel")?.ToString();
            var view = new ChannelInfoSettingsControl();
            LoggerEx.LogDebug1("Create view");

            // These subjects carry user choices from the chooser dialogs back into the view
            // models' resolution inputs. There they are merged with the resolutions taken from
            // playback configs.
            var subjResolution = new Subject<Resolutions>();
            var subjWebResolution = new Subject<Resolution>();

            // Take(1) means only the first config selects the view model; later configs still
            // reach that view model through obsPlayback.
            var retResolutEvent = obsPlayback.Take(1).Select(playback =>
                {
                    LoggerEx.LogDebug1($"{Environment.NewLine}Get playback config. resol: {playback.ReducedResolution}");


                    // The webcam path needs both a found device and at least two resolutions. A
                    // webcam with a single resolution, or one that isn't found, falls through to
                    // the common view model below.
                    if (playback is WebCamPlaybackConfigModel webPlayback)
                    {
                        LoggerEx.LogDebug1("Playback is WebCamPlaybackConfigModel");
                        var ws = new WebCamManager();
                        var deviceInfo = ws.GetWebcam(webPlayback.Address);
                        if (deviceInfo != null && deviceInfo.AvailableResolutions.Length > 1)
                        {
                            // The first available resolution is the view model's starting
                            // resolution.
                            var viewModel =
                                new WebChannelInfoSettingsViewModel(_channelId,
                                    deviceInfo.AvailableResolutions.FirstOrDefault());
                            view.DataContext = viewModel;
                            
                            // Seeds the webcam view model with the selected resolution of each
                            // playback config. The cast assumes every later config is also a
                            // webcam config. A null SelectedResolution is logged as -1 x -1 and
                            // then skipped.
                            var obsInitResolutions = obsPlayback.Select(i =>
                                                                        {
                                                                            var s = (i as WebCamPlaybackConfigModel).SelectedResolution;
                                                                            LoggerEx.LogDebug1($"Selected resolution not null:{s != null} {s?.Width ?? -1} {s?.Height ?? -1}");
                                                                            return s;
                                                                        })
                                                        .Where(i => i != null)
                                                        .Select(i => new Resolution(i.Width, i.Height), e => e.Log());

                            LoggerEx.LogDebug1("start viewmodel");
                            // Content is assigned before Show so the window opens with the view
                            // already bound to its view model.
                            dialogWindow.Content = view;
                            iPresenter.Show(dialogWindow, true);
                            // Returns the view model's result stream, so the outer Select yields
                            // an observable of observables that Switch flattens later.
                            return viewModel.Start(obsPlayback, obsName, observeStreamUri,
                                subjWebResolution.Merge(obsInitResolutions), deviceInfo.AvailableResolutions);
                        }
                    }
                    var viewModelCommon = new CommonChannelInfoSettingsViewModel(_channelId);
                    view.DataContext = viewModelCommon;
                    dialogWindow.Content = view;
                    iPresenter.Show(dialogWindow, true);

                    // User picks from the common chooser are merged with the ReducedResolution of
                    // every config.
                    var obsInitResol = subjResolution.Merge(obsPlayback.Select(pb => pb.ReducedResolution));
                    return viewModelCommon.Start(obsPlayback, obsName, observeStreamUri,
                        obsInitResol, obsOriginResolution);


                }, e => e.Log())
                .ObserveOnSafe(SynchronizationContext.Current)
                .Select(ret => ret.Select(retFromViewModel => retFromViewModel.Match(
                                i =>
                                {
                                    $"Set config:{Environment.NewLine}Name: {i.Name}{Environment.NewLine}Resolution: {i.Resolution}"
                                        .Log();

                                    // Only the two known result types are converted. Any other
                                    // result leaves Resolution null in the model sent to the host.
                                    ResolutionInfo resol = null;
                                    if (i.Resolution is WebCamResolutionResult webResol)
                                    {
                                        resol = new WebResolutionInfo()
                                        {
                                            Width = webResol.Resolution.Width,
                                            Height = webResol.Resolution.Height
                                        };
                                    }
                                    else if (i.Resolution is CommonCamResolutionResult comResol)
                                    {
                                        resol = new CommonResolutionInfo()
                                        {
                                            Resolution = comResol.Resolution
                                        };
                                    }

                                    // Sent to the host before the done result is emitted.
                                    var host = new ChannelInfoModel()
                                    {
                                        Name = i.Name,
                                        Resolution = resol,
                                        StreamType = i.StreamType,
                                        StreamFormat = i.StreamFormat,
                                        IsHardWare = i.IsHardWare,
                                        FramesToSkip = i.FramesToSkip,
                                        Disable = i.Disable
                                    };
                                    serviceHost.SendInfoModel(host);
                                    return Result.ReturnWithDone(Unit.Default);
                                }, Result.ReturnWithCancel, cur =>
                                    {
                                        {
                                            // Falls back to the literal "Origin" when the resource
                                            // is missing; GetName uses it to label entries.
                                            var originName = Application.Current.TryFindResource("Origin")?.ToString() ?? "Origin";

                                            // Enum values come in declaration order, and TakeWhile
                                            // stops at the first one whose size exceeds origin, so
                                            // that order bounds the list. With origin 720, entries
                                            // are kept until the first size above 720. The current
                                            // resolution is checked, and the fourth argument is
                                            // true only for p720.
                                            var chooseViewModels =
                                                Enum.GetValues(typeof(Resolutions))
                                                        .OfType<Resolutions>()
                                                        .Select(i => new { resolution = i, size = ResolutionNameUtil.GetSize(i) }, e => e.Log())
                                                        .TakeWhile(i => i.size <= origin)
                                                        .Select(i => i.resolution)
                                                        .Select(res =>
                                                        new ChooseViewModel(res,
                                                                            ResolutionNameUtil.GetName(res, originName),
                                                                            cur == res,
                                                                            res == Resolutions.p720), e => e.Log()).ToArray();

                                            var viewD = new ChooseDialog { Title = Application.Current.TryFindResource("Choose")?.ToString(), Caption = Application.Current.TryFindResource("Resolution")?.ToString(), Items = chooseViewModels };

                                            // If the modal returns false, nothing is pushed and
                                            // the sequence just skips.
                                            if (!iPresenter.ShowModal<bool>(viewD))
                                            {
                                                return Result.SkipReturn();
                                            }


                                            // Takes the first item marked as checked and casts its
                                            // Data back to the enum.
                                            var selected = (Resolutions)chooseViewModels.FirstOrDefault(i => i.Value).Data;
                                            var selectedWidth = ResolutionNameUtil.GetSize(selected);
                                            // Feeds obsInitResol, so the common view model
                                            // receives the new choice as its resolution.
                                            subjResolution.OnNext(selected);
                                        }

                                        // Returns skip rather than done or cancel, so the
                                        // presenter keeps running after a resolution change.
                                        return Result.SkipReturn();
                                    },
                                webResolution =>
                                {
                                    const string defName = "TMaximum";
                                    var maxName = Application.Current.TryFindResource(defName)?.ToString();
                                    // Among the available sizes, the one nearest to height 360
                                    // gets true as the fourth chooser argument, the same position
                                    // the common chooser uses for p720.
                                    var def = Resolution.NearestToHeight(webResolution.Available, 360);


                                    // Each entry is labelled with the resolution's ToString and
                                    // checked when it equals the currently selected one.
                                    var chooseViewModels = webResolution.Available.Select(res => new ChooseViewModel(res, res.ToString(), webResolution.Selected == res, (res == def)), e => e.Log()).ToArray();

                                    var viewD = new ChooseDialog
                                                {
                                                    Title = Application.Current.TryFindResource("Choose")?.ToString(),
                                                    Caption = Application.Current.TryFindResource("Resolution")?.ToString(),
                                                    Items = chooseViewModels
                                                };

                                    // A false result leaves the webcam resolution unchanged.
                                    if (!iPresenter.ShowModal<bool>(viewD))
                                    {
                                        return Result.SkipReturn();
                                    }
                                    var selected = (Resolution)chooseViewModels.FirstOrDefault(i => i.Value).Data;

                                    // Merged with the configs' selected resolutions into the
                                    // webcam view model's input.
                                    subjWebResolution.OnNext(selected);
                                    return Result.SkipReturn();
                                },
                                uri =>
                                {
                                    // Disposing the track at the end of this handler ends the
                                    // validity subscription made below.
                                    using (CompositeTrack track = new CompositeTrack())
                                    {
                                        var hostSettingControl = new HostSettingsControl();
                                        var vm = new HostAddressViewModel(uri);
                                        hostSettingControl.DataContext = vm;
                                        var hostDialog = new CustomSettingsDialog
                                        {
                                            Title = Application.Current.TryFindResource("Edit")?.ToString(),
                                            Caption = Application.Current.TryFindResource("VideoDeviceUri")?.ToString(),
                                            CustomContent = hostSettingControl
                                        };


                                        // The dialog's valid state follows the view model's
                                        // IsValidProperty for as long as the dialog is open.
                                        FrameworkElementEx.FromDependencyProperty<bool>(vm, HostAddressViewModel.IsValidProperty)
                                            .Subscribe(hostDialog.SetValid, e => e.Log(), track);

                                        if (!iPresenter.ShowModal<bool>(hostDialog))
                                        {
                                            return Result.SkipReturn();
                                        }

                                        // The new URI keeps the original scheme and path and
                                        // replaces only the host. The port changes only when Port
                                        // parses as an integer: "8554" gives port 8554, while
                                        // non-numeric text keeps the original port.
                                        var newUri = new UriBuilder(uri.ToString());
                                        newUri.Host = vm.Address;
                                        if (int.TryParse(vm.Port, out int result))
                                        {
                                            newUri.Port = result;
                                        }

                                        // Sends both the old and the new URI, so the host receives
                                        // the address being replaced along with its replacement.
                                        serviceHost.SendHostAddress(uri, newUri.Uri);

                                        return Result.SkipReturn();
                                    }
                                }), e => e.Log()), e => e.Log());

            // Each origin value emits a skip result. Subscribing here is also what makes the
            // DoSafe above update origin.
            var retOptions = obsOriginResolutionProp.Select(_ => Result.SkipReturn());

            // Closing the window by any means yields a cancel result.
            var retClosed = dialogWindow.ObserveClosed().Select(_ => Result.ReturnWithCancel(Unit.Default), e => e.Log());

            // Switch follows only the latest inner stream, and Take(1) produces just one. When the
            // merged sequence ends or is unsubscribed, the finally block disposes disp and closes
            // the dialog window.
            return Result.Merge(new[] { retOptions, retResolutEvent.Switch() })
                         .Merge(retClosed)
                         .FinallySafe(() =>
                                {
                                    disp.Dispose(e => e.Log());
                                    iPresenter.Close(dialogWindow);
                                }, e => e.Log());
        }
    }
}
