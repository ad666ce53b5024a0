/*
 * Holds a network stream's settings as separate boolean dependency properties, one per transport
 * and one per format, plus hardware, frames-to-skip and disable values. The constructor turns the
 * stream type and format enums into the matching flag. GetStreamType and GetStreamFormat turn the
 * flags back into enums when a result model is built. Nothing in this class keeps the flags
 * exclusive, so the getters settle conflicts by a fixed check order.
 */
using System.Windows;
using Ixnotro.Common.Types;
using UtilsWpf;

namespace Player.Pipe.Dialogs.ChannelInfoSettings.ViewModels;

internal class NetworkStreamingPlaybackViewModel : DependencyObject
{
    public bool Disable
    {
        get => (bool)GetValue(DisableProperty);
        set => SetValue(DisableProperty, value);
    }

    public int FramesToSkip
    {
        get => (int)GetValue(FramesToSkipProperty);
        set => SetValue(FramesToSkipProperty, value);
    }

    public static readonly DependencyProperty StreamAutoProperty = PropDpEx.Register(nameof(StreamAuto));

    public bool StreamAuto
    {
        get => (bool)GetValue(StreamAutoProperty);
        set => SetValue(StreamAutoProperty, value);
    }

    public static readonly DependencyProperty StreamTCPProperty = PropDpEx.Register(nameof(StreamTCP));

    public bool StreamTCP
    {
        get => (bool)GetValue(StreamTCPProperty);
        set => SetValue(StreamTCPProperty, value);
    }

    public static readonly DependencyProperty StreamUDPProperty = PropDpEx.Register(nameof(StreamUDP));

    public bool StreamUDP
    {
        get => (bool)GetValue(StreamUDPProperty);
        set => SetValue(StreamUDPProperty, value);
    }

    public static readonly DependencyProperty StreamUDPMulticastProperty = PropDpEx.Register(nameof(StreamUDPMulticast));

    public bool StreamUDPMulticast
    {
        get => (bool)GetValue(StreamUDPMulticastProperty);
        set => SetValue(StreamUDPMulticastProperty, value);
    }

    public static readonly DependencyProperty StreamHTTPProperty = PropDpEx.Register(nameof(StreamHTTP));

    public bool StreamHTTP
    {
        get => (bool)GetValue(StreamHTTPProperty);
        set => SetValue(StreamHTTPProperty, value);
    }

    public static readonly DependencyProperty FormatAutoProperty = PropDpEx.Register(nameof(FormatAuto));

    public bool FormatAuto
    {
        get => (bool)GetValue(FormatAutoProperty);
        set => SetValue(FormatAutoProperty, value);
    }

    public static readonly DependencyProperty FormatMJPEGProperty = PropDpEx.Register(nameof(FormatMJPEG));

    public bool FormatMJPEG
    {
        get => (bool)GetValue(FormatMJPEGProperty);
        set => SetValue(FormatMJPEGProperty, value);
    }

    public static readonly DependencyProperty IsHardWareProperty = PropDpEx.Register(nameof(IsHardWare));

    public bool IsHardWare
    {
        get => (bool)GetValue(IsHardWareProperty);
        set => SetValue(IsHardWareProperty, value);
    }

    /// <summary>
    /// Disable and FramesToSkip are registered here, below the properties that read them. They are
    /// only used once an instance is built, and by then every static field is already set.
    /// </summary>
    public static readonly DependencyProperty DisableProperty = PropDpEx.Register(nameof(Disable));

    public static readonly DependencyProperty FramesToSkipProperty = PropDpEx.Register(nameof(FramesToSkip));

    public NetworkStreamingPlaybackViewModel(
        StreamTypes streamType,
        StreamFormates streamFormat,
        bool isHardware,
        int framseToSkip,
        bool disabled)
    {
        FramesToSkip = framseToSkip;

        // Any format other than MJPEG sets FormatAuto, so such a format reads back from
        // GetStreamFormat as Auto.
        if (streamFormat == StreamFormates.MJPEG)
        {
            FormatMJPEG = true;
        }
        else
        {
            FormatAuto = true;
        }

        // Only the matching flag is set. A stream type outside these five cases leaves every
        // transport flag false, which GetStreamType reads back as Auto.
        switch (streamType)
        {
            case StreamTypes.HTTP:
                StreamHTTP = true;
                break;

            case StreamTypes.TCP:
                StreamTCP = true;
                break;

            case StreamTypes.UDP:
                StreamUDP = true;
                break;

            case StreamTypes.UDP_MULTICAST:
                StreamUDPMulticast = true;
                break;

            case StreamTypes.Auto:
                StreamAuto = true;
                break;
        }

        IsHardWare = isHardware;
        Disable = disabled;
    }

    /// <summary>
    /// Checks run TCP, HTTP, UDP, then multicast, falling through to Auto. For example, with both
    /// StreamHTTP and StreamUDP true the result is HTTP. StreamAuto itself is never read.
    /// </summary>
    public StreamTypes GetStreamType()
    {
        if (StreamTCP)
        {
            return StreamTypes.TCP;
        }

        if (StreamHTTP)
        {
            return StreamTypes.HTTP;
        }

        if (StreamUDP)
        {
            return StreamTypes.UDP;
        }

        if (StreamUDPMulticast)
        {
            return StreamTypes.UDP_MULTICAST;
        }

        return StreamTypes.Auto;
    }

    /// <summary>
    /// Only FormatMJPEG is read, so the result is Auto whenever it is false, whatever FormatAuto
    /// holds.
    /// </summary>
    public StreamFormates GetStreamFormat()
    {
        if (FormatMJPEG)
        {
            return StreamFormates.MJPEG;
        }

        return StreamFormates.Auto;
    }
}
