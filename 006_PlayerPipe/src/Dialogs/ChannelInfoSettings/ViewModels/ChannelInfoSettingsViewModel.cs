/*
 * These view models back a channel settings dialog. Each one exposes dependency properties for
 * binding and turns its inputs and command executions into a single `IObservable<Result>`.
 * `StartBase` builds a playback view model for each incoming config, picking the type from the
 * config's runtime type. It then switches to that model's own result stream. Name updates and the
 * subclass resolution inputs are written into properties and mapped to skip results. Apply,
 * Cancel, Select Resolution and Set IP produce the results the caller acts on. The property
 * setters run inside the stream operators, so they only take effect while the merged stream is
 * subscribed.
 */
using System.Windows;
using UtilsWpf;
using System;
using System.Collections.ObjectModel;
using System.Reactive;
using System.Windows.Input;
using UtilsDisposables;
using Loggers;
using Ixnotro.Core.Configs.PlayBack;
using static Player.Results.ChannelInfoSettingsViewModel;
using System.Reactive.Linq;
using Ixnotro.Common.Types;
using Player.Pipe.Dialogs.ChannelInfoSettings.Models;
using Ixnotro.Common.Utils.DevicesManagement;
using Ixnotro.Common.Utils;

namespace Player.Pipe.Dialogs.ChannelInfoSettings.ViewModels;

/// <summary>
/// Base view model; a subclass supplies the resolution part of the Apply result by overriding
/// `GetResolutionResult`.
/// </summary>
internal class ChannelInfoSettingsViewModel : DependencyObject
{
    public static readonly DependencyProperty NameProperty = PropDpEx.Register<string>(nameof(Name));
    public static readonly DependencyProperty PlaybackConfigModelViewModelProperty = PropDpEx.Register<PlaybackConfigModelViewModel?>(nameof(PlaybackConfigModelViewModel));
    public static readonly DependencyProperty CameraTypeProperty = PropDpEx.Register<CameraTypes>(nameof(CameraType));

    [Observable]
    public string? Name
    {
        get => (string?)GetValue(NameProperty);
        set => SetValue(NameProperty, value);
    }


    [Observable]
    public PlaybackConfigModelViewModel? PlaybackConfigModelViewModel
    {
        get => (PlaybackConfigModelViewModel?)GetValue(PlaybackConfigModelViewModelProperty);
        set => SetValue(PlaybackConfigModelViewModelProperty, value);
    }

    [Observable]
    public CameraTypes CameraType
    {
        get => (CameraTypes)GetValue(CameraTypeProperty);
        set => SetValue(CameraTypeProperty, value);
    }



    /// <summary>
    /// Executions of these commands are read as observable streams in `StartBase` and the
    /// subclasses' `Start`, where they become results.
    /// </summary>
    public IObservableCommand<object> ApplyCommand { get; }
    public IObservableCommand<object> CancelCommand { get; }
    public IObservableCommand<object> SelectResolutionCommand { get; }
    public string Id { get; }


    public ChannelInfoSettingsViewModel(string id)
    {
        Id = id;
        ApplyCommand = new SubjectCommand<object>();
        CancelCommand = new SubjectCommand<object>();
        SelectResolutionCommand = new SubjectCommand<object>();
    }

    private void Match(ResultModel done, Unit cancel, Resolutions setResolution, WebResolutonData resolutions, Uri changeHost)
    {
    }

    /// <summary>
    /// The base version throws, so Apply only works on a subclass that overrides this.
    /// </summary>
    protected virtual ResolutionResult GetResolutionResult()
    {
        throw new NotSupportedException();
    }
    /// <summary>
    /// Each new playback config replaces `PlaybackConfigModelViewModel` and `CameraType`. `Switch`
    /// then drops the previous model's stream, so only the latest model's results come through.
    /// </summary>
    protected IObservable<Result> StartBase(IObservable<PlaybackConfigModel> observePlayback, IObservable<string?> observeName, IObservable<string?> observeStreamUri)
    {
        var doPlayback = observePlayback.Select(pb =>
        {
            PlaybackConfigModelViewModel = GetPlaybackViewModel(pb, observeStreamUri);
            CameraType = PlaybackConfigModelViewModel.CameraType;
            return PlaybackConfigModelViewModel.Start().Select(i =>
            {
                // Of the five outcomes, only the last one, a host change carrying a `Uri`, becomes
                // a meaningful result; the other four become skip results.
                return i.Match(
                _ => Result.SkipReturn(),
                _ => Result.SkipReturn(),
                _ => Result.SkipReturn(),
                _ => Result.SkipReturn(),
                Result.ReturnWithChangeHost
                );
            });
        }, e => LoggerEx.Log(e));
        // Name arrives from the caller's stream; its emissions are mapped to skip results in the
        // merge, so they only keep the setter subscribed.
        var doName = observeName.DoSafe(i => Name = i, e => LoggerEx.Log(e));

        var done = ApplyCommand.Select(_ =>
        {
            // Reads the playback view model and `Name` at click time, so a playback config must
            // have arrived before Apply is executed.
            return PlaybackConfigModelViewModel!.GetModel(Name!, GetResolutionResult());
        }, e => LoggerEx.Log(e));


        // One merge lets a single subscription drive both the property updates and the dialog
        // results.
        return Result.Merge(
            doPlayback.Switch(), 
            doName.Select(_ => Result.SkipReturn()), 
            done.Select(Result.ReturnWithDone), 
            CancelCommand.Select(_ => Result.ReturnWithCancel(Unit.Default)));
    }

    private PlaybackConfigModelViewModel GetPlaybackViewModel(object playback, IObservable<string?> observeStreamUri)
    {
        // The cast to `dynamic` defers overload resolution to run time, so the overload matching
        // the config's actual type is chosen; a config type with no matching overload throws a
        // binder exception. Of the overloads, only the ONVIF one receives the stream URI
        // observable.
        return GetPlaybackViewModelInternal((dynamic)playback, observeStreamUri);
    }

    private PlaybackConfigModelViewModel GetPlaybackViewModelInternal(ManualPlaybackConfigModel model, IObservable<string?> observeStreamUri)
    {
        return new ManualPlaybackConfigModelViewModel(CameraTypes.Manual, model);
    }
    private PlaybackConfigModelViewModel GetPlaybackViewModelInternal(ManualPatternPlaybackConfigModel model, IObservable<string?> observeStreamUri)
    {
        return new ManualPatternPlaybackConfigModelViewModel(CameraTypes.ManualPattern, model);
    }
    private PlaybackConfigModelViewModel GetPlaybackViewModelInternal(OnvifPlaybackConfigModel model, IObservable<string?> observeStreamUri)
    {
        return new OnvifPlaybackConfigModelViewModel(CameraTypes.Onvif, model, observeStreamUri);
    }
    private PlaybackConfigModelViewModel GetPlaybackViewModelInternal(WebCamPlaybackConfigModel model, IObservable<string?> observeStreamUri)
    {
        return new WebCamPlaybackConfigModelViewModel(CameraTypes.Webcam, model);
    }
}
/// <summary>
/// Adds a single selected resolution for web cameras, fed from an input stream and offered together
/// with a fixed list of available resolutions.
/// </summary>
internal class WebChannelInfoSettingsViewModel : ChannelInfoSettingsViewModel
{
    public static readonly DependencyProperty WebResolutionProperty = PropDpEx.Register<Resolution>(nameof(WebResolution));

    public Resolution MaxResolution { get; }
    [Observable]
    public Resolution WebResolution
    {
        get => (Resolution)GetValue(WebResolutionProperty);
        set => SetValue(WebResolutionProperty, value);
    }

    public WebChannelInfoSettingsViewModel(string id, Resolution maxResolution) 
        : base(id)
    {
        MaxResolution = maxResolution;
    }

    protected override ResolutionResult GetResolutionResult()
    {
        // On Apply, the currently selected `WebResolution` becomes the resolution part of the
        // result.
        return new WebCamResolutionResult(WebResolution);
    }

    public IObservable<Result> Start(
        IObservable<PlaybackConfigModel> observePlayback, 
        IObservable<string?> observeName, 
        IObservable<string?> observeStreamUri,
        IObservable<Resolution> observeSelectedResolutions,
        Resolution[] availableResolutions)
    {
        var result = StartBase(observePlayback, observeName, observeStreamUri);
        var selR = observeSelectedResolutions.DoSafe(res => WebResolution = res, e => LoggerEx.Log(e));
        // Each Select Resolution execution emits the current selection together with the
        // `availableResolutions` array passed to `Start`.
        var resolutions = SelectResolutionCommand.Select(_ => Result.ReturnWithResolutions(new WebResolutonData(WebResolution, availableResolutions)));
        var selResult = selR.Select(_ => Result.SkipReturn());
        return Result.Merge(result, resolutions, selResult);
    }
}


/// <summary>
/// Adds a current resolution and an origin value, each fed from its own input stream; only
/// `CurrentResolution` goes into the Apply result.
/// </summary>
internal class CommonChannelInfoSettingsViewModel : ChannelInfoSettingsViewModel
{
    public static readonly DependencyProperty CurrentResolutionProperty = PropDpEx.Register<Resolutions>(nameof(CurrentResolution));
    public static readonly DependencyProperty OriginResolutionProperty = PropDpEx.Register<int>(nameof(OriginResolution));
    [Observable]

    public int OriginResolution
    {
        get => (int)GetValue(OriginResolutionProperty);
        set => SetValue(OriginResolutionProperty, value);
    }
    [Observable]
    public Resolutions CurrentResolution
    {
        get => (Resolutions)GetValue(CurrentResolutionProperty);
        set => SetValue(CurrentResolutionProperty, value);
    }

    public CommonChannelInfoSettingsViewModel(string id)
        : base(id)
    {
    }

    protected override ResolutionResult GetResolutionResult()
    {
        return new CommonCamResolutionResult(CurrentResolution);
    }

    public IObservable<Result> Start(
        IObservable<PlaybackConfigModel> observePlayback, 
        IObservable<string?> observeName,
        IObservable<string?> observeStreamUri,
        IObservable<Resolutions> observeReducedResolutions,
        IObservable<int> observeOriginResolutions)
    {
        var result = StartBase(observePlayback, observeName, observeStreamUri);
        var resR = observeReducedResolutions.DoSafe(it => CurrentResolution = it, e => LoggerEx.Log(e));
        var origR = observeOriginResolutions.DoSafe(it => OriginResolution = it, e => LoggerEx.Log(e));
        // Select Resolution emits the current `CurrentResolution` value as a set-resolution
        // result.
        var resolutions = SelectResolutionCommand.Select(_ => Result.ReturnWithSetResolution(CurrentResolution));
        var selR = resR.Select(_ => Result.SkipReturn());
        var selO = origR.Select(_ => Result.SkipReturn());
        return Result.Merge(result, resolutions, selO, selR);
    }
}

/// <summary>
/// Carries the selection and the choices for a resolution picker; it keeps the array reference it
/// was given.
/// </summary>
internal class WebResolutonData
{
    public WebResolutonData(Resolution selected, Resolution[] available)
    {
        Selected = selected;
        Available = available;
    }
    public Resolution Selected { get; }
    public Resolution[] Available { get; }
}

/// <summary>
/// Editable host and port taken from a stream URI, with a validity flag that starts as true.
/// </summary>
internal class HostAddressViewModel : DependencyObject
{
    public static readonly DependencyProperty AddressProperty = PropDpEx.Register<string>(nameof(Address));
    public static readonly DependencyProperty PortProperty = PropDpEx.Register<string>(nameof(Port));
    public static readonly DependencyProperty IsValidProperty = PropDpEx.Register(nameof(IsValid), true);

    [Observable]
    public string? Address
    {
        get => (string?)GetValue(AddressProperty);
        set => SetValue(AddressProperty, value);
    }
    [Observable]
    public string? Port
    {
        get => (string?)GetValue(PortProperty);
        set => SetValue(PortProperty, value);
    }


    [Observable]
    public bool IsValid
    {
        get => (bool)GetValue(IsValidProperty);
        set => SetValue(IsValidProperty, value);
    }

    public ICommand ValidateUriCommand { get; }
    public IObservableCommand<object>? SetIpCommand { get; }
    public Uri? StreamUri { get; }

    public HostAddressViewModel(Uri? uri)
    {
        StreamUri = uri;
        Address = uri?.Host ?? "LocalHost";
        Port = uri?.Port.ToString() ?? "";
        SetIpCommand = uri == null ? null : new SubjectCommand<object>();
        ValidateUriCommand = new SimpleCommand<object>((_) =>
        {
            if (int.TryParse(Port, out var _p))
            {
                IsValid = System.Net.IPAddress.TryParse(Address, out var _);
                IsValid = _p > 0 && _p < 0xFFFF && IsValid;
            }
            else
            {
                IsValid = false;
            }
        });
    }

    /// <summary>
    /// Needs a non-null URI, because only then is `SetIpCommand` created. Each execution emits a
    /// change-host result carrying the `StreamUri` the view model was built with.
    /// </summary>
    internal IObservable<Result> Start()
    {
        return SetIpCommand!.Select(_ => Result.ReturnWithChangeHost(StreamUri!));
    }
}

/// <summary>
/// Builds the stream URI from the pattern fields and credential through `PatternUriConstructor`.
/// </summary>
internal class ManualPatternPlaybackConfigModelViewModel : PlaybackConfigModelViewModel
{
    private Uri _streamUri;
    public string StreamUri { get; }
    public ObservableCollection<HostAddressViewModel> HostAddress { get; }
    public string Pattern { get; }
    public NetworkStreamingPlaybackViewModel NetworkStreamingPlaybackViewModel { get; }

    public ManualPatternPlaybackConfigModelViewModel(CameraTypes cameraType, ManualPatternPlaybackConfigModel conf)
        : base(cameraType)
    {
        var patternData = new PatternData(conf.PatternData.Prefix, conf.PatternData.IpAddr, conf.PatternData.Port, conf.PatternData.Uri, conf.PatternData.Width, conf.PatternData.Height, conf.PatternData.Channel);
        Pattern = PatternUriConstructor.GetUri(patternData, conf.Credential);

        // `new Uri(string)` needs an absolute URI, so a pattern that builds to anything else
        // throws here.
        _streamUri = new Uri(Pattern);
        StreamUri = _streamUri.ToString();
        HostAddress = new ObservableCollection<HostAddressViewModel>
        { 
        };
        NetworkStreamingPlaybackViewModel = new NetworkStreamingPlaybackViewModel(conf.StreamType, conf.StreamFormat, conf.IsHardWare, conf.FramesToSkip, conf.Disabled);
    }
    /// <summary>
    /// Combines the name and resolution with the stream settings currently held by the network
    /// streaming view model.
    /// </summary>
    public override ResultModel GetModel(string name, ResolutionResult resolution)
    {
        return new ResultModel(
            name,
            NetworkStreamingPlaybackViewModel.GetStreamType(),
            resolution,
            NetworkStreamingPlaybackViewModel.GetStreamFormat(),
            NetworkStreamingPlaybackViewModel.IsHardWare,
            NetworkStreamingPlaybackViewModel.FramesToSkip,
            NetworkStreamingPlaybackViewModel.Disable
            );
    }

    internal override IObservable<Result> Start()
    {
        // Clearing first keeps exactly one host entry, even if `Start` runs again for a new
        // subscription.
        HostAddress.Clear();
        var res = new HostAddressViewModel(_streamUri);

        HostAddress.Add(res);
        return res.Start();
    }
}

internal class ManualPlaybackConfigModelViewModel : PlaybackConfigModelViewModel
{
    private Uri _streamUri;
    public string StreamUri { get; }
    public ObservableCollection<HostAddressViewModel> HostAddress { get; }

    public NetworkStreamingPlaybackViewModel NetworkStreamingPlaybackViewModel { get; }

    public ManualPlaybackConfigModelViewModel(CameraTypes cameraType, ManualPlaybackConfigModel conf) : base(cameraType)
    {
        // `RelativeOrAbsolute` accepts stream strings that are not absolute URIs instead of
        // throwing.
        _streamUri = new Uri(conf.StreamUri, UriKind.RelativeOrAbsolute);
        StreamUri = _streamUri.ToString();
        HostAddress = new ObservableCollection<HostAddressViewModel>
        {
        };
        NetworkStreamingPlaybackViewModel = new NetworkStreamingPlaybackViewModel(conf.StreamType, conf.StreamFormat, conf.IsHardWare, conf.FramesToSkip, conf.Disabled);
    }


    internal override IObservable<Result> Start()
    {
        HostAddress.Clear();
        // A relative URI gets a host entry built from null, showing "LocalHost" with no Set IP
        // command. Its stream is `Never`, since `res.Start` needs the command that exists only for
        // absolute URIs.
        var res = new HostAddressViewModel(_streamUri.IsAbsoluteUri ? _streamUri : null);
        HostAddress.Add(res);
        return _streamUri.IsAbsoluteUri ? res.Start() : Observable.Never<Result>();
    }

    public override ResultModel GetModel(string name, ResolutionResult resolution)
    {
        return new ResultModel(
            name,
            NetworkStreamingPlaybackViewModel.GetStreamType(),
            resolution,
            NetworkStreamingPlaybackViewModel.GetStreamFormat(),
            NetworkStreamingPlaybackViewModel.IsHardWare,
            NetworkStreamingPlaybackViewModel.FramesToSkip,
            NetworkStreamingPlaybackViewModel.Disable
            );
    }
}
