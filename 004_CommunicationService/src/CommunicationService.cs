/*
 * Starts every injected communication manager with the same arguments and merges their result
 * streams into one observable, so a caller subscribes once for all managers. The set of managers
 * is fixed when the service is built. A separate logger setup writes module logs under the
 * service's base log directory.
 */
#region usings

using System;
using System.Collections.Generic;
using System.Linq;
using Ixnotro.Common.Configs;
using Ixnotro.Common.Models;
using Ixnotro.Communication.Common.Results.ServiceResult;
using Ixnotro.Communication.Interfaces;
using Ixnotro.Storage.Interfaces.Types;

#endregion

namespace CommunicationService
{
    public class CommunicationService : ICommunicationService
    {
        #region private fields

        private readonly List<ICommunicationManager> _managers = new List<ICommunicationManager>();

        #endregion
        
        /// <summary>
        /// The array's managers are copied into the list in array order; a null array makes
        /// AddRange throw.
        /// </summary>
        public CommunicationService(ICommunicationManager[] mngr)
        {
            _managers.AddRange(mngr);
        }

        #region public methods
        
        public IObservable<Result> Run(string version, string baseUri, IIxnotroCommunicationEmitter communicationsEmitter, 
            IObservable<StorageEventsPack> observeStorageEvens, IObservable<StorageSnapshotModel> observeStorageSnapshot)
        {
            // Select is deferred, so no manager's Run is called on this line; the calls happen
            // when Merge enumerates the sequence.
            var tasks = _managers.Select(it => it.Run(version, baseUri, communicationsEmitter, observeStorageEvens, observeStorageSnapshot));
            // Results from all managers arrive interleaved as they are produced; with no managers
            // the merged stream completes without emitting anything.
            return System.Reactive.Linq.Observable.Merge(tasks);
        }

        public void InitLogger()
        {
            // Each call builds a fresh ModuleLogger.
            new ModuleLogger().Initialize(EnvironmentConfig.ServiceBaseLogsDir);
        }

        #endregion
    }
}
