/*
 * Adapts an ONVIF playback configuration for editing. The constructor copies the profile and
 * source tokens, builds a NetworkStreamingPlaybackViewModel from the stream settings and parses
 * the configured URIs into host view models once. Start refills the bound HostAddress collection
 * from that cached array and merges every host's result stream. GetModel reads the current stream
 * settings back into a ResultModel.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reactive.Linq;
using Ixnotro.Common.Types;
using UtilsCommon;
using UtilsDisposables;
using UtilsWpf;
using LoggerEx = Loggers.LoggerEx;

namespace Player.Pipe.Dialogs.ChannelInfoSettings.ViewModels;

internal class OnvifPlaybackConfigModelViewModel : PlaybackConfigModelViewModel
{
    private readonly HostAddressViewModel[] _hosts;
    public string ProfileToken { get; }
    public string SourceToken { get; }
    public ObservableCollection<HostAddressViewModel> HostAddress { get; }
    public IObservable<string> ObserveStreamUri { get; }
    public NetworkStreamingPlaybackViewModel NetworkStreamingPlaybackViewModel { get; }

    public OnvifPlaybackConfigModelViewModel(
        CameraTypes cameraType,
        Ixnotro.Core.Configs.PlayBack.OnvifPlaybackConfigModel conf,
        IObservable<string> observeStreamUri)
        : base(cameraType)
    {
        ProfileToken = conf.ProfileToken;
        SourceToken = conf.SourceToken;

        HostAddress = new ObservableCollection<HostAddressViewModel>();

        ObserveStreamUri = observeStreamUri;
        NetworkStreamingPlaybackViewModel = new NetworkStreamingPlaybackViewModel(
            conf.StreamType,
            conf.StreamFormat,
            conf.IsHardWare,
            conf.FramesToSkip,
            conf.Disabled);

        // A null URI list yields an empty array. Each string is parsed with
        // UriKind.RelativeOrAbsolute, so relative strings are accepted, and the second Select
        // argument routes errors to the logger.
        _hosts = conf.Uris?
                     .Select(i => new HostAddressViewModel(new Uri(i, UriKind.RelativeOrAbsolute)),
                         e => LoggerEx.Log(e))
                     .ToArray()
                 ?? [];
    }

    public override Models.ResultModel GetModel(string name, Models.ResolutionResult resolution)
    {
        return new Models.ResultModel(name,
            NetworkStreamingPlaybackViewModel.GetStreamType(),
            resolution,
            NetworkStreamingPlaybackViewModel.GetStreamFormat(),
            NetworkStreamingPlaybackViewModel.IsHardWare,
            NetworkStreamingPlaybackViewModel.FramesToSkip,
            NetworkStreamingPlaybackViewModel.Disable);
    }

    internal override IObservable<Results.ChannelInfoSettingsViewModel.Result> Start()
    {
        // Clearing first keeps repeated Start calls from stacking duplicate hosts in the
        // collection.
        HostAddress.Clear();
        HostAddress.AddRange(_hosts);

        // All host streams are merged into one. With no hosts the merged sequence completes
        // immediately.
        return HostAddress
               .Select(i => i.Start())
               .Merge();
    }
}
