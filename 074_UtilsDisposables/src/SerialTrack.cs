/*
 * Wraps an Rx SerialDisposable in a DisposableBase. Setting Disposable disposes the previous
 * value, and disposing the track disposes the current one.
 */
using System;
using System.Reactive.Disposables;

namespace UtilsDisposables;

public class SerialTrack : DisposableBase
{
    private readonly SerialDisposable _disp = new SerialDisposable();

    public IDisposable Disposable { get => _disp.Disposable; set => _disp.Disposable = value; }

    protected override void Dispose(bool disposing)
    {
        if (!disposing) return;
        _disp.Dispose();
    }
}
