/*
 * Holds four delegates that produce reply data for a storage IPC server. Events and recordings
 * take a string plus filters, rules take a string alone, and zone histograms take a histogram
 * filter. Each delegate returns an observable of an array, so callers subscribe for results. The
 * properties are get-only, so one instance keeps the same delegates for its lifetime.
 */
using System;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Reactive.Threading.Tasks;
using Ixnotro.Common.Models;
using Ixnotro.Common.Types;
using Ixnotro.Communication.Common.Types;
using Ixnotro.Storage.Interfaces.Types;
using UtilsIPC;

namespace Ixnotro.Storage.IPC
{
    // только функции, возвращающие данные
    public class StorageIPCServerModel
    {
        public Func<string, StatisticsFiltersModel, IObservable<StorageEventModel[]>> RetStorageGetEvents { get; }
        public Func<string, StatisticsFiltersModel, IObservable<MediaStoragePackModel[]>> RetStorageGetRecordings { get; }
        public Func<string, IObservable<RuleModel[]>> RetStorageGetRules { get; }
        /// <summary>
        /// Unlike the other three, this delegate takes no string argument.
        /// </summary>
        public Func<StatisticsZoneHistogramFilterModel, IObservable<ZoneHistogram[]>> RetStorageGetZoneHistograms { get; }

        /// <summary>
        /// Arguments are stored as given with no null check, so a null delegate fails only when its
        /// property is invoked.
        /// </summary>
        public StorageIPCServerModel(Func<string, StatisticsFiltersModel, IObservable<StorageEventModel[]>> retStorageGetEvents, Func<string, StatisticsFiltersModel, IObservable<MediaStoragePackModel[]>> retStorageGetRecordings,
            Func<string, IObservable<RuleModel[]>> retStorageGetRules, Func<StatisticsZoneHistogramFilterModel, IObservable<ZoneHistogram[]>> retStorageGetZoneHistograms)
        {
            RetStorageGetEvents = retStorageGetEvents;
            RetStorageGetRecordings = retStorageGetRecordings;
            RetStorageGetRules = retStorageGetRules;
            RetStorageGetZoneHistograms = retStorageGetZoneHistograms;
        }
    }
}
