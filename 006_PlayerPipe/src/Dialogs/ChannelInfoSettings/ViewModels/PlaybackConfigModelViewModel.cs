/*
 * Base for per-camera-type playback settings. Subclasses pack their values with a name and
 * resolution in GetModel and supply a result stream from Start.
 */
using System;
using System.Windows;
using Ixnotro.Common.Types;
using Player.Pipe.Dialogs.ChannelInfoSettings.Models;
using Result = Player.Results.ChannelInfoSettingsViewModel.Result;

namespace Player.Pipe.Dialogs.ChannelInfoSettings.ViewModels;

internal abstract class PlaybackConfigModelViewModel(CameraTypes cameraType) : DependencyObject
{
    public CameraTypes CameraType { get; } = cameraType;

    public abstract ResultModel GetModel(string name, ResolutionResult resolution);

    internal abstract IObservable<Result> Start();
}
