/*
 * Runs request/response exchanges over a named pipe server stream created by the base class. Each
 * Send writes the value as one JSON line and reads one JSON line back as R. The work runs on a new
 * thread and locks the pipe, so exchanges never interleave. The caller gets an AsyncSubject that
 * emits one result and completes, or fails with the error.
 */
using System;
using System.IO;
using System.IO.Pipes;
using System.Reactive.Concurrency;
using System.Reactive.Subjects;
using System.Text;
using Loggers;
using UtilsCommon;
using UtilsDisposables;

namespace UtilsIPC
{
  public class SendReceiveDataMemoryPipe<T, R> : BaseReseiveData
  {
    private readonly int _sendBuffer;
    private readonly int _receiveBuffer;
    private readonly NamedPipeServerStream _pipe;

    public SendReceiveDataMemoryPipe(string name, int sendBuffer, int receiveBuffer)
      : base(name)
    {
      _sendBuffer = sendBuffer;
      _receiveBuffer = receiveBuffer;
      _pipe = CreateServerStream(PipeDirection.InOut, sendBuffer, receiveBuffer);
    }

    public IObservable<R> Send(T value)
    {
      var subjDone = new AsyncSubject<R>();

      var disposables = _disposables.AddNew<CompositeTrack>(new());
      var ctx = new NewThreadScheduler();
      ctx.Invoke(() =>
      {
        lock (_pipe)
        {
        try
        {
          // When no client is connected, Disconnect first clears any broken connection; the
          // InvalidOperationException raised when there was none is ignored, and then the call
          // blocks until a client connects.
          if (!_pipe.IsConnected)
          {
            try { _pipe.Disconnect(); } catch (InvalidOperationException) { }
            _pipe.WaitForConnection();
          }
        }
        catch (Exception e)
        {
          e.LogDebug(_pipeName);
          subjDone.OnError(e);
          return;
        }

        try
        {
          // The writer and reader are created with leaveOpen true, so disposing them keeps the
          // pipe open; AutoFlush pushes the line out at once.
          using (var sw = new StreamWriter(_pipe, Encoding.UTF8, _sendBuffer, true))
          {
            sw.AutoFlush = true;
            sw.WriteLine(value.SerializeJson());
          }

          using (var sr = new StreamReader(_pipe, Encoding.UTF8, true, _receiveBuffer, true))
          {
            string jsonRes = null;
            try
            {
              jsonRes = sr.ReadLine();
            }
            catch (IOException e)
            {
              e.LogDebug(_pipeName);
              subjDone.OnError(e);
              return;
            }

            R res = default(R);
            // When ReadLine returns null because the client closed the pipe, the result is
            // default(R) rather than an error.
            if (jsonRes != null)
            {
              try
              {
                res = jsonRes.DeSerializeJson<R>();
              }
              catch (Exception e)
              {
                e.LogDebug(_pipeName);
                subjDone.OnError(e);
                return;
              }
            }
            subjDone.OnNext(res);
            subjDone.OnCompleted();
          }
        }
        catch (Exception e)
        {
          e.LogDebug(_pipeName);
          subjDone.OnError(e);
        }
        }
      }, e => e.Log(), disposables);
      // The per-call disposables group is disposed through FinallySafe, which logs any error
      // raised while disposing.
      return subjDone.FinallySafe(() => disposables.Dispose(), e => e.Log());

    }
  }
}
