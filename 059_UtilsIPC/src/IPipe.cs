/*
 * A pipe that exposes its readiness as an observable and has a separate Init step.
 */
using System;

namespace UtilsIPC
{
  public interface IPipe
  {
    IObservable<bool> ObserveReady { get; }
    void Init();
  }
}
