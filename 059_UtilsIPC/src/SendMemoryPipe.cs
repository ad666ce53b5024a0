/*
 * Writes one value at a time into a named shared-memory region that another process reads, guarded
 * by a named mutex and announced through an auto-reset event. Init must run before Send: it
 * creates or opens the mutex, the event and the memory-mapped file, depending on the open flag,
 * and then emits true on ObserveReady. Send queues each value onto a single event-loop thread, so
 * writes happen in call order, and a 20-second timer stops a send that is still waiting for the
 * mutex. Each write overwrites the region from offset zero with a length prefix followed by the
 * JSON bytes, then sets the event.
 */
using System;
using System.IO;
using System.IO.MemoryMappedFiles;
using System.Linq;
using System.Reactive.Concurrency;
using System.Reactive.Subjects;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Runtime.Serialization.Json;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Threading;
using Loggers;
using UtilsCommon;
using UtilsDisposables;

namespace UtilsIPC
{
  public class SendMemoryPipe<T> : DisposableBase, IPipe
  {
    /// <summary>
    /// A buffer of one replays the last readiness value, so a subscriber that arrives after Init
    /// still receives true.
    /// </summary>
    ISubject<bool> _subjReady = new ReplaySubject<bool>(1);
    private Mutex _mutex;
    private EventWaitHandle _event;
    private MemoryMappedFile _memFile;
    private readonly long _bufferBytes;
    private readonly bool _open;
    private readonly string _pipeName;
    private readonly string _mutexName;
    private readonly string _eventName;
    /// <summary>
    /// One EventLoopScheduler thread runs every queued send, so two sends never write the region at
    /// the same time from this instance.
    /// </summary>
    private IScheduler _ctx;
    private readonly DataContractJsonSerializer _serializer = new DataContractJsonSerializer(typeof(T), new DataContractJsonSerializerSettings { DateTimeFormat = new DateTimeFormat(MemoryPipeUtils.DateTimeFormat) });
    public IObservable<bool> ObserveReady => _subjReady;
    /// <summary>
    /// Holds one CompositeTrack per Send, which groups that send's timer and queued work; a group
    /// is removed when its Trigger stops, and the rest are disposed with the pipe.
    /// </summary>
    private readonly CompositeTrack _disposables = new();
    /// <summary>
    /// Joins the two parts with an underscore, e.g. chanId "a" and pipe "b" give the pipe name
    /// "a_b".
    /// </summary>
    public SendMemoryPipe(string chanId, string pipe, long buffer, bool open) : this($"{chanId}_{pipe}", buffer, open) { }
    public SendMemoryPipe(string pipe, long buffer, bool open = false)
      : base(pipe)
    {
      Name = pipe;
      _ctx = new EventLoopScheduler();
      // The Global\ prefix puts all three kernel object names in the global namespace, so
      // processes in other sessions resolve the same objects.
      _pipeName = "Global\\" + MemoryPipeUtils.GetPipeName(pipe);
      _mutexName = "Global\\" + MemoryPipeUtils.GetMutexName(pipe);
      _eventName = "Global\\" + MemoryPipeUtils.GetEventName(pipe);
      _bufferBytes = buffer;
      _open = open;
    }
    public string Name { get; }
    //  разделен инициализацию от конструктора, так как теперь используем эвент, сигнализация события с отправляемых данных,
    //  и если сразу после констурктора отправлять данные, то конструктор не успевает выставить эвент в чтение
    public void Init()
    {
      // synchronous, so a failure to open reaches PipeWrapper, which then retries
      {
        try
        {
          var everyoneRule = new AccessRule<MemoryMappedFileRights>(new SecurityIdentifier(WellKnownSidType.WorldSid, null), MemoryMappedFileRights.ReadWrite, AccessControlType.Allow);
          var security = new MemoryMappedFileSecurity();
          security.AddAccessRule(everyoneRule);

          var _pipemutexrule = new MutexAccessRule(new SecurityIdentifier(WellKnownSidType.WorldSid, null), MutexRights.FullControl, AccessControlType.Allow);
          var _pipemutexsecurity = new MutexSecurity();
          _pipemutexsecurity.AddAccessRule(_pipemutexrule);

          var _pipeeventsyncrule = new EventWaitHandleAccessRule(new SecurityIdentifier(WellKnownSidType.WorldSid, null), EventWaitHandleRights.FullControl, AccessControlType.Allow);
          var _pipeeventsyncsecurity = new EventWaitHandleSecurity();
          _pipeeventsyncsecurity.AddAccessRule(_pipeeventsyncrule);

          // With _open all three objects must already exist, because OpenExisting throws
          // otherwise. When creating, the mutex starts unowned and the event starts unsignalled;
          // AutoReset means one Set releases one waiting reader.
          _mutex = _open ? Mutex.OpenExisting(_mutexName, MutexRights.FullControl) : new Mutex(false, _mutexName, out var _, _pipemutexsecurity);
          _event = _open ? EventWaitHandle.OpenExisting(_eventName, EventWaitHandleRights.FullControl) : new EventWaitHandle(false, EventResetMode.AutoReset, _eventName, out var _, _pipeeventsyncsecurity);

          // CreateOrOpen reuses an existing mapping of that name; otherwise it creates one with
          // capacity _bufferBytes and read/write access for everyone.
          _memFile = _open ? MemoryMappedFile.OpenExisting(_pipeName) : MemoryMappedFile.CreateOrOpen(_pipeName, _bufferBytes, MemoryMappedFileAccess.ReadWrite, MemoryMappedFileOptions.None, security, HandleInheritability.None);

          _subjReady.OnNext(true);
        }
        catch (Exception e)
        {
          // The original exception is kept as the inner exception and the pipe name is added, so
          // the caller can tell which pipe failed to open.
          throw new Exception("pipe name: " + (Name ?? "null"), e);
        }
      }
    }
    /// <summary>
    /// A flag shared by the timeout timer and the send worker. Stop can be called by both, and each
    /// call clears the flag and runs onStop under the same lock that CanContinue reads.
    /// </summary>
    class Trigger
    {
      object _sync = new object();
      bool _continue = true;
      private readonly Action _onStop;


      public Trigger(Action onStop)
      {
        _onStop = onStop;
      }
      public bool CanContinue()
      {
        var res = false;
        lock (_sync)
        {
          res = _continue;
        }
        return res;
      }
      public void Stop()
      {
        lock (_sync)
        {
          _continue = false;
          _onStop();
        }
      }
    }
    public void Send(T val)
    {
      var disposables = _disposables.AddNew<CompositeTrack>(new());

      var trig = new Trigger(() => _disposables.Remove<CompositeTrack>(disposables));
      // After 20 seconds trig.Stop clears the flag, so a send still polling for the mutex gives
      // up; the timer is registered in that send's own group.
      Scheduler.Default.Schedule(TimeSpan.FromSeconds(20), trig.Stop, e => e.Log(), disposables);
      _ctx.Schedule(() =>
      {
        try
        {
          ThreadSend(val, trig);
          // Stopping after a finished send also removes the group, without waiting for the timer.
          trig.Stop();
        }
        catch (Exception e)
        {
          e.Log();
        }
      }, e => e.Log(), disposables);
    }
    private void ThreadSend(T param, Trigger trigger)
    {
      try
      {
        try
        {
          while (trigger.CanContinue())
          {
            // Waits of 500 ms let the loop check the timeout flag between attempts, giving about
            // 40 attempts within the 20-second limit.
            if (_mutex.WaitOne(500))
            {
              break;
            }
          }
          // Checked again because the loop also ends when the timeout fires and the mutex was
          // never acquired.
          if (trigger.CanContinue())
          {
            SendInternal(param);
          }
        }
        catch (AbandonedMutexException)
        {
          // AbandonedMutexException means the mutex was acquired after its previous owner exited
          // without releasing it, so the write still goes ahead.
          if (trigger.CanContinue())
          {
            try
            {
              SendInternal(param);
            }
            catch { }
          }
        }
        catch (Exception)
        {
        }
        finally
        {
          try
          {
            _mutex.ReleaseMutex();
          }
          catch { }
        }
      }
      catch (Exception)
      {
      }
    }
    private void SendInternal(T val)
    {
      try
      {
        byte[] bytesTobeSent;
        using (var stream = new MemoryStream())
        {
          _serializer.WriteObject(stream, val);
          bytesTobeSent = stream.ToArray();
        }
        // The length prefix comes first so the reader knows how many JSON bytes follow; for
        // example, 120 JSON bytes become the prefix followed by those 120 bytes.
        var bytesLenthToSend = MemoryPipeUtils.ConvertToBytes(bytesTobeSent.Length);
        var totalbytes = bytesLenthToSend.Concat(bytesTobeSent).ToArray();
        // If the prefix and payload together exceed _bufferBytes, WriteArray throws, the event is
        // not set, and the error is logged below.
        using (var accessor = _memFile.CreateViewAccessor(0, _bufferBytes)) // We are writing to shared memory, so start from begining
        {
          accessor.WriteArray(0, totalbytes, 0, totalbytes.Length);
          accessor.Flush();
        }
        // The event is set only after the data is flushed, so a woken reader finds a complete
        // message.
        _event.Set();

      }
      catch (Exception e)
      {
        e.Log(Environment.NewLine + "type: " + val.GetType().FullName + Environment.NewLine);
      }

    }
    /// <summary>
    /// Each resource is released in its own try block, so a failure on one does not skip the
    /// others.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      if (!disposing)
      {
        return;
      }
      try
      {
        _mutex?.Dispose(e => e.Log());
      }
      catch (Exception e)
      {
        e.Log();
      }
      try
      {
        _event?.Dispose(e => e.Log());
      }
      catch (Exception e)
      {
        e.Log();
      }
      try
      {
        _memFile?.Dispose(e => e.Log());
      }
      catch (Exception e)
      {
        e.Log();
      }

      try
      {
        _disposables.Dispose(e => e.Log());
      }
      catch (Exception e)
      {
        e.Log();
      }
    }

  }
}
