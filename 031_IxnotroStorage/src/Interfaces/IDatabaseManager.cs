/*
 * Contract for storage keyed by a string channel id. Start takes observables of channel arrays and
 * event packs and returns an observable of channel ids, while the other members query or prune
 * stored rules, events, snapshots and recordings synchronously.
 */
using System;
using Ixnotro.Common.Models;
using Ixnotro.Common.Types;
using Ixnotro.Core.Interfaces;
using Ixnotro.Core.Interfaces.Records;
using Ixnotro.Storage.Interfaces.Types;
using UtilsCommon;

namespace Ixnotro.Storage.Interfaces
{
  public interface IDatabaseManager
  {
    IDisposable InvokeSafe(string strId, Action act);

    IObservable<Id<ICoreChannelConfigModel>> Start(IObservable<IVideoChannel[]> obsCollectionChanged,
      IObservable<StorageEventsPack> emitter);

    RuleModel[] GetStoredRules(string channelGuid);
    StorageEventModel[] GetEvents(string chanId, StatisticsFiltersModel filter);
    MediaStoragePack GetSnapshotData(string strId, int index, DateTime time);
    MediaStoragePackModel[] GetRecordings(string strId, DateTime from, DateTime to);

    /// <summary>
    /// Unlike the other members, this takes the channel id and the media packs bundled in one
    /// record.
    /// </summary>
    void RemoveMedia(ChanIdValueRecord<MediaStoragePack[]> chanIdValueRecord);

    void RemoveOlder(string strId, DateTime time);
  }
}
