/*
 * Asynchronous storage queries. Each lookup returns an observable rather than a value,
 * ObserveReady exposes a boolean stream, and RequestStoredSnapshot returns nothing to the caller.
 */
using System;
using Ixnotro.Common.Types;
using Ixnotro.Communication.Common.Types;
using Ixnotro.Storage.Interfaces.Types;

namespace Ixnotro.Storage.Interfaces
{
  public interface IStorageProvider
  {
    IObservable<Boolean> ObserveReady { get; }
    IObservable<StorageEventModel[]> GetEvents(string idValue, StatisticsFiltersModel getEventsFilter);
    /// <summary>
    /// Takes the whole filter, whereas the database manager's GetRecordings takes a plain from/to
    /// range.
    /// </summary>
    IObservable<MediaStoragePackModel[]> GetRecordings(string idValue, StatisticsFiltersModel filter);
    IObservable<Ixnotro.Common.Models.RuleModel[]> GetStoredRules(string idValue);

    IObservable<ZoneHistogram[]> GetZoneHistograms(string idValue, DateTime valueFrom,
      DateTime valueTo, Guid[] rules);

    void RequestStoredSnapshot(string chanId, int index, string cloudIndex, string cloudTime, DateTime time);
  }
}
