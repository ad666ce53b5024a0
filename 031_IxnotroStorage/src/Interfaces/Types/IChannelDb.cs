/*
 * IChannelDb works on one channel's store, so its members take no channel id, and it is
 * disposable. IConnectionDb only records ping times.
 */
using System;
using Ixnotro.Common.Models;
using Ixnotro.Common.Types;

namespace Ixnotro.Storage.Interfaces.Types
{
  public interface IChannelDb : IDisposable
  {
    void RemoveDb();

    void RemoveMedia(MediaStoragePack[] value);

    void RemoveOlder(DateTime time);
    MediaStoragePackModel[] GetRecordings(DateTime from, DateTime to);
    /// <summary>
    /// The count is passed alongside the filter, separate from its From/To bounds.
    /// </summary>
    StorageEventModel[] GetEvents(StatisticsFiltersModel filter, int count);
    RuleModel[] GetStoredRules();

    MediaStoragePack GetSnapshotData(int index, DateTime time);
    IDisposable InvokeSafe(Action act);
  }

  public interface IConnectionDb
  {
    void StorePing(DateTime time);
  }
}
