/*
 * A source whose ProvideLogs call and ObserveLogs stream deal in log data as byte arrays.
 */
using System;

namespace Ixnotro.Core.Interfaces
{
    public interface ILogProvider
    {
        void ProvideLogs();
        IObservable<byte[]> ObserveLogs { get; }
    }
}
