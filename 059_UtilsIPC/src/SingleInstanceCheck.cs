/*
 * Checks whether another process already holds a global named mutex for this instance name.
 * CanContinue is true only when no such mutex existed and this instance then created one, which it
 * keeps until Dispose.
 */
using System;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Threading;

namespace UtilsIPC
{
  public class SingleInstanceCheck : IDisposable
  {
    private const string BaseName = @"Global\";
    private Mutex _singleMutex;
    public bool CanContinue { get; }
    public SingleInstanceCheck(string instanceName)
    {

      var rule = new MutexAccessRule(new SecurityIdentifier(WellKnownSidType.WorldSid, null), MutexRights.FullControl, AccessControlType.Allow);
      var sec = new MutexSecurity();
      sec.AddAccessRule(rule);
      var globalName = BaseName + instanceName;
      try //try to have global mutex access
      {
        // TryOpenExisting returns true when the mutex exists, which sets CanContinue to false. If
        // it throws, for example because access is denied, CanContinue keeps its default of false,
        // the same as when the mutex exists.
        CanContinue = !Mutex.TryOpenExisting(globalName, MutexRights.FullControl, out _);
      }
      catch
      {
        //we can exists
      }

      if (CanContinue)
      {
        // Created with full control for everyone, so instances running under other accounts can
        // open it in the check above.
        _singleMutex = new Mutex(false, globalName, out _, sec);
      }
    }

    public void Dispose()
    {
      if (CanContinue)
      {
        _singleMutex.WaitOne(); //wait for be sure that mutex will not be disposed when it acquired
        _singleMutex?.ReleaseMutex();
        _singleMutex?.Dispose();
      }
    }
  }
}
