/*
 * Declares an internal, disposable contract for one channel's storage database: time-based queries
 * for recordings, events, zone histograms and snapshots, stored rules, and removal of media, older
 * entries or the whole database.
 */
using System;
using Ixnotro.Common;
using Ixnotro.Common.Models;
using Ixnotro.Common.Types;
using Ixnotro.Storage.Interfaces.Types;
using Ixnotro.Communication.Common.Types;
using Ixnotro.Storage.Interfaces;

namespace Ixnotro.Storage.DataBase
{
    /// <summary>
    /// Extends IDisposable, so whoever holds an instance should dispose it when finished.
    /// </summary>
    internal interface IChannelDb : IDisposable
    {
        void RemoveDb();
        ZoneHistogram[] GetZoneHistograms(DateTime startTime, DateTime endTime, Guid[] rules);
        void RemoveMedia(MediaStoragePack[] value);
        void RemoveOlder(DateTime time);
        MediaStoragePackModel[] GetRecordings(DateTime from, DateTime to);
        StorageEventModel[] GetEvents(StatisticsFiltersModel filter);
        RuleModel[] GetStoredRules();
        MediaStoragePack GetSnapshotData(int index, DateTime time);
    }
}
