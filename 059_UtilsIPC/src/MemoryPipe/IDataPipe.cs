/*
 * Role interfaces for the data pipe: send only, request-reply or receive only. All are disposable
 * and share the empty IDataPipe marker.
 */
using System;

namespace UtilsIPC.MemoryPipe
{
    public interface IDataPipe
    {
    }

    public interface IDataSend : IDataPipe, IDisposable
    {
        IDisposable Send<T>(T data);
    }

    public interface IDataSendReceive : IDataPipe, IDisposable
    {
        IObservable<R> SendReceive<T, R>(T data);
    }

    public interface IDataReceive : IDataPipe, IDisposable
    {
        IObservable<T> GetObserve<T>();
    }
}
