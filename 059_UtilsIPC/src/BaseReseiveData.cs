/*
 * Base for classes that receive data over a single server pipe. The endpoint name becomes a pipe
 * name in the Global namespace. One security descriptor is built per instance, granting read/write
 * to the world SID. Every stream made through CreateServerStream goes into _disposables, so
 * Dispose(true) releases them together, while the finalizer path does nothing.
 */
using System.IO.Pipes;
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Security.AccessControl;
using System.Security.Principal;
using UtilsDisposables;

namespace UtilsIPC;

public abstract class BaseReseiveData(string name) : DisposableBase(null)
{    
    /// <summary>
    /// For the name "abc" this yields Global\abc_pipe.
    /// </summary>
    protected readonly string _pipeName = @"Global\" + MemoryPipeUtils.GetPipeName(name);
    private readonly PipeSecurity _pipeSecurity = GetPipeSecurity();
    protected readonly CompositeTrack _disposables = new();
    
    
    /// <summary>
    /// maxNumberOfServerInstances is 1, so only one live server instance per pipe name can exist;
    /// the stream uses message mode and no asynchronous option.
    /// </summary>
    protected NamedPipeServerStream CreateServerStream(PipeDirection direction, int outBuffer, int inBuffer)
    {
        NamedPipeServerStream stream = new NamedPipeServerStream(
            _pipeName,
            direction,
            1,
            PipeTransmissionMode.Message,
            PipeOptions.None,
            outBuffer,
            inBuffer,
            _pipeSecurity);
        _disposables.Add(stream); 
        return stream;
    }
    
    private static PipeSecurity GetPipeSecurity()
    {
        var everyone = new SecurityIdentifier(WellKnownSidType.WorldSid, null);
        var accessRule = new PipeAccessRule(everyone, PipeAccessRights.ReadWrite, AccessControlType.Allow);
        var pipeSecurity = new PipeSecurity();
        pipeSecurity.AddAccessRule(accessRule);
        return pipeSecurity;
    }
    protected override void Dispose(bool disposing)
    {
        if (!disposing)
            return;        
        _disposables.Dispose();
    }
}
