/*
 * Holds the settings and services one location uses against a base address, builds the set of
 * state workers that share one HttpClient, and filters raw event type codes into the config
 * manager. The config manager is owned through a composite track and is released when this manager
 * is disposed.
 */
using System;
using System.Linq;
using System.Net.Http;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using System.Reactive.Subjects;
using Ixnotro.Cmmunication.Rest.Channel;
using Ixnotro.Cmmunication.Rest.Channel.States;
using Ixnotro.Cmmunication.Rest.Location.States;
using Ixnotro.Cmmunication.Rest.Results.LocationWorkerResult;
using Ixnotro.Common;
using Ixnotro.Common.Configs;
using Ixnotro.Common.Models;
using Ixnotro.Common.Records;
using Ixnotro.Common.Types;
using Ixnotro.Communication.Common.Types;
using Ixnotro.Communication.Common.Utils;
using Ixnotro.Communication.Config;
using Ixnotro.Communication.Messages;
using Ixnotro.Communication.Models;
using Ixnotro.Communication.Services;
using Ixnotro.Core.Interfaces;
using Ixnotro.Storage.Interfaces;
using Ixnotro.Storage.Interfaces.Types;
using ValvoNia.Interfaces.Types;
using Loggers;
using UtilsCommon;
using UtilsDisposables;

namespace Ixnotro.Cmmunication.Rest.Location
{
    internal class LocationManager : DisposableBase
    {
        private readonly VersionPlatform _version;
        private readonly string _locationName;
        private readonly string _baseAddress;
        private readonly IServiceLorvetiaEngine _engine;
        private readonly IStorageServiceProvider _storage;
        private readonly IxnotroConfigManager _configManager;
        private readonly IServiceNotificationService _notificationService;

        public LocationManager(VersionPlatform version, string locationName, string baseAddress, IServiceLorvetiaEngine engine,
            IServiceNotificationService notificationService, IStorageServiceProvider storage) : base(null)
        {
            
            _notificationService = notificationService;
            _version = version;
            _locationName = locationName;
            _baseAddress = baseAddress;
            _engine = engine;
            _storage = storage;
            // The config manager is added to _disposables so that Dispose releases it. Field
            // initializers run before this constructor body, so _disposables already exists here.
            _configManager = _disposables.AddNew(new IxnotroConfigManager());
        }

        private CompositeTrack _disposables = new CompositeTrack();

        /// <summary>
        /// All HTTP-based workers receive the same HttpClient. The sync-time worker instance also
        /// fills the time-correction slot, so one object serves both roles. Argument order follows
        /// the LocationWorkerStates constructor: init, channel sync, time correction, invalid,
        /// working.
        /// </summary>
        private LocationWorkerStates CreateStates(HttpClient http)
        {
            var init = new InitLocationWorker(http);
            var sync = new SyncTimeWorker(http);
            var syncChannels = new SyncChannelsLocationWorker(http);
            var invalid = new InvalidWorker();
            var working = new ReadyLocationWorker(http);
            var timeCorrecter = sync;
            var sts = new LocationWorkerStates(init, syncChannels, timeCorrecter, invalid, working);
            return sts;
        }

        private void SetEventsTypes(int[] it)
        {
            var listEvTypes = Enum.GetValues(typeof(EventTypeModels)).OfType<EventTypeModels>().ToArray();

            // The inner join on numeric value keeps only enum members whose value appears in it,
            // in enum declaration order. Unknown codes are dropped, and a code repeated in it
            // yields the member once per repeat: with members valued 1 and 2 and it = [2, 7, 2],
            // the result is [2, 2].
            var restEvTypes = listEvTypes.Join(it, i => (int)i, i => (int)i, (a1, a2) => a1).ToArray();

            var strRestEvTypes = string.Join(Environment.NewLine, restEvTypes);

            _configManager.SetEventsTypes(restEvTypes);
        }



        protected override void Dispose(bool disposing)
        {
            // Only the managed path releases owned objects, so a finalizer-path call does nothing.
            if (!disposing)
            {
                return;
            }

            _disposables.Dispose();
        }
    }

    public class LocationWorkerResult
    {
        private void Match(Unit logs, Unit logout, string requestSnapshot, StoredSnapshotInfo requestStoredSnapshot,
            StringValueRecord<int>[] paid, string requestProfile, uint uiPassword, int[] eventTypes)
        {
        }
    }
}
