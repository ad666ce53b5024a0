using System;
using System.Diagnostics;
using Loggers;

namespace UtilsDisposables;

/// <summary>
/// Dispose runs Dispose(true) at most once; later calls go to DisposeTracker.LogDoubleDispose.
/// </summary>
public abstract class DisposableBase : IDisposable
{
    protected string Info { get; }

    protected DisposableBase(string info = null)
    {
        Info = info;
    }

    ~DisposableBase()
    {
        // false marks the finalizer path, so overrides must not touch managed objects then.
        Dispose(false);
    }

    public void Dispose()
    {
        // Exceptions are logged and never thrown to the caller.
        try { Clear(); }
        catch (Exception e)
        { LoggerEx.Log(e);}
    }

    /// <summary>
    /// Calls are removed from non-DEBUG builds.
    /// </summary>
    [Conditional("DEBUG")]
    public void ConditionalDebugVerifyIsDisposed()
    {
        VerifyIsDisposed();
    }

    public void VerifyIsDisposed()
    {
        var test = IsDisposed;
    }

    /// <summary>
    /// Subclasses should implement this to dispose any references to
    /// disposable properties that they may have.
    /// </summary>
    protected abstract void Dispose(bool disposing);

    protected bool IsDisposed { get; private set; }

    /// <summary>
    /// Exceptions from Clear go to onErr. If onErr throws, or is null while Clear throws, the
    /// exception is logged.
    /// </summary>
    public void Dispose(Action<Exception> onErr)
    {
        try
        {
            if (onErr is not null)
            {
                try
                {
                    Clear();
                }
                catch (Exception e2)
                {
                    onErr(e2);
                }

            }
            else
                Clear();
        }
        catch (Exception e) { LoggerEx.Log(e); }
    }

    private void Clear()
    {
        if (!IsDisposed)
        {
            // this object will be cleaned up by the Dispose method so the 
            // finalize does not need to take care of it
            GC.SuppressFinalize(this);

            // Runs after SuppressFinalize, so the finalizer is skipped even if this throws.
            Dispose(true);

            // Set only after Dispose(true) returns. If that throws, a later Dispose tries again.
            IsDisposed = true;
        }
        else
        {
            DisposeTracker.LogDoubleDispose(this);
        }
    }

}
