/*
 * Creates an IPipe through a factory and retries until creation succeeds, publishing each pipe
 * once it reports ready. Work starts 500 ms after construction on a private event-loop thread.
 * Only exceptions thrown while creating or initializing the pipe cause a retry, which comes 500 ms
 * later. Ready pipes go into a one-item replay subject, so late subscribers to ObservePipe still
 * get the latest one on the output scheduler.
 */
using System;
using System.IO.Pipes;
using System.Linq;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.PlatformServices;
using System.Reactive.Subjects;
using System.Runtime.InteropServices;
using System.Security.AccessControl;
using System.Security.Principal;
using Loggers;
using UtilsCommon;
using UtilsDisposables;

namespace UtilsIPC;

public class PipeWrapper<T> : DisposableBase where T : IPipe
{
    /// <summary>
    /// Follows the ready stream of the most recently published pipe and completes after its first
    /// value.
    /// </summary>
    public IObservable<bool> ObserveReady =>
        ObservePipe
        .Select(i => i.ObserveReady)
        .Switch()
        .Take(1);
    public IObservable<T> ObservePipe =>
        _subjT
        .ObserveOnSafe(_outputctx)
        .Where(i => i != null);
    public T Pipe { get; protected set; }

    private readonly CompositeTrack _disposables = new();
    private readonly IScheduler _outputctx;
    private readonly ISubject<T> _subjT = new ReplaySubject<T>(1);
    public PipeWrapper(IScheduler outctx, Func<T> activator)
        : base(null)
    {
        _outputctx = outctx;
        var internalCtx = new EventLoopScheduler();
        internalCtx
            .Schedule(TimeSpan.FromMilliseconds(500), () =>
            {
                // One slot for the current pipe or the pending retry timer, kept in _disposables
                // so Dispose reaches it.
                SerialTrack ipcDisposable = _disposables.AddNew(new SerialTrack());

                Action Connect = null, Reconnect = null;
                Reconnect = () => 
                {
                    ipcDisposable.Disposable = null;
                    ipcDisposable.Disposable = Observable.Interval(TimeSpan.FromMilliseconds(500))
                    .Take(1)
                    .ObserveOnSafe(internalCtx)
                    .Subscribe(d => Connect(), e => e.Log(), () => { });
                };
                Connect = () => 
                {
                    try
                    {
                        // Empties the slot before the factory runs, so a throwing activator leaves
                        // no earlier pipe or timer in it.
                        ipcDisposable.Disposable = null;

                        T t = activator();
                        // If T is not IDisposable, d is null and the slot stays empty.
                        IDisposable d = t as IDisposable;
                        ipcDisposable.Disposable = d;

                        t.Init();
                        (Pipe) = t;
                        // Only the first ready signal publishes the pipe; one that never signals
                        // is never published.
                        t
                        .ObserveReady
                        .Take(1)
                        .Subscribe(_ => _subjT.OnNext(t));
                    }
                    catch (Exception e)
                    {
                        e.LogDebug();
                        Reconnect();
                    }
                };
                Connect();
            },
            e => e.Log(),
            _disposables);
    }
    protected override void Dispose(bool disposing)
    {
        if(!disposing) return;
        _disposables.Dispose(e => e.LogDebug());
    }
}
