/*
 * Edits webcam playback settings. The constructor copies the disabled flag, frames-to-skip and
 * hardware flag from the configuration into dependency properties. GetModel writes them back with
 * stream type and format fixed to Auto, and Start yields no host results.
 */
using System;
using System.Windows;
using Ixnotro.Common.Types;
using Ixnotro.Core.Configs.PlayBack;
using Player.Pipe.Dialogs.ChannelInfoSettings.Models;
using UtilsWpf;
using Result = Player.Results.ChannelInfoSettingsViewModel.Result;

namespace Player.Pipe.Dialogs.ChannelInfoSettings.ViewModels;

internal class WebCamPlaybackConfigModelViewModel : PlaybackConfigModelViewModel
{
    public HostAddressViewModel[] HostAddress { get; }

    public static readonly DependencyProperty IsHardwareProperty = PropDpEx.Register(nameof(IsHardware));

    public bool IsHardware
    {
        get => (bool)GetValue(IsHardwareProperty);
        set => SetValue(IsHardwareProperty, value);
    }

    public WebCamPlaybackConfigModelViewModel(
        CameraTypes cameraType,
        WebCamPlaybackConfigModel conf)
        : base(cameraType)
    {
        Disable = conf.Disabled;
        FramesToSkip = conf.FramesToSkip;
        IsHardware = conf.IsHardWare;

        // Holds a single host entry built with no URI, in contrast to the URI-derived list of the
        // ONVIF variant.
        HostAddress = [new HostAddressViewModel(null)];
    }

    public static readonly DependencyProperty DisableProperty = PropDpEx.Register(nameof(Disable));

    public bool Disable
    {
        get => (bool)GetValue(DisableProperty);
        set => SetValue(DisableProperty, value);
    }

    public static readonly DependencyProperty FramesToSkipProperty = PropDpEx.Register(nameof(FramesToSkip));

    public int FramesToSkip
    {
        get => (int)GetValue(FramesToSkipProperty);
        set => SetValue(FramesToSkipProperty, value);
    }

    public override ResultModel GetModel(string name, ResolutionResult resolution)
    {
        // Stream type and format are always Auto here, whatever the configuration held.
        return new ResultModel(
            name,
            StreamTypes.Auto,
            resolution,
            StreamFormates.Auto,
            IsHardware,
            FramesToSkip,
            Disable);
    }

    internal override IObservable<Result> Start()
    {
        // Passes an empty set of streams to Result.Merge, so no host result sources are combined.
        return Result.Merge([]);
    }
}
