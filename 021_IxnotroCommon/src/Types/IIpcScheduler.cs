/*
 * A contract for running an action with an error callback and a disposable collection.
 */
using System;
using UtilsDisposables;

namespace Ixnotro.Common.Types
{
    public interface IIpcScheduler
    {
        

        void Invoke(Action act, Action<Exception> onError, IDisposableCollection disposables);
    }
}
