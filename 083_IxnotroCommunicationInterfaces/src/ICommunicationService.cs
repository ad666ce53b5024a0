using System;
using Ixnotro.Common.Models;
using Ixnotro.Storage.Interfaces.Types;
using ServiceResult = Ixnotro.Communication.Common.Results.ServiceResult;

namespace Ixnotro.Communication.Interfaces
{
    /// <summary>
    /// Runs the cloud managers on one set of engine streams and merges their results.
    /// </summary>
    public interface ICommunicationService
    {
        IObservable<ServiceResult.Result> Run(string version, string baseUri, IIxnotroCommunicationEmitter communicationsEmitter,
            IObservable<StorageEventsPack> observeStorageEvens, IObservable<StorageSnapshotModel> observeStorageSnapshot);

        void InitLogger();
    }
}
