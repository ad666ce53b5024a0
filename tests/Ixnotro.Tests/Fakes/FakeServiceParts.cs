using System;
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading;
using Ixnotro.Common.Models;
using Ixnotro.Common.Types;
using Ixnotro.Common.Utils.HardwareInfo;
using Ixnotro.Core.Interfaces;
using Ixnotro.Storage.Interfaces;
using Ixnotro.Storage.Interfaces.Types;
using UtilsCommon;

namespace Ixnotro.Tests.Fakes
{
    /// <summary>
    /// Storage as the cloud side sees it: stored event packs are pushed by the test; a stored
    /// snapshot request is recorded and answered with StoredSnapshot, as storage answers it.
    /// </summary>
    public sealed class FakeStorageService : IStorageServiceProvider
    {
        public byte[] StoredSnapshot { get; } = { 0xFF, 0xD8, 0x53, 0x54, 0x4F, 0x52, 0x45 };
        public readonly Subject<StorageEventsPack> Events = new Subject<StorageEventsPack>();
        public readonly ReplaySubject<StorageSnapshotModel> Snapshots = new ReplaySubject<StorageSnapshotModel>();

        public IObservable<StorageEventsPack> ObserveStorageEvens => Events;
        public IObservable<StorageSnapshotModel> ObserveStorageSnapshot => Snapshots;
        public IObservable<Unit> Run(IObservable<IVideoChannel[]> onsCollectionChanged) => Observable.Never<Unit>();

        public void RequestStoredSnapshot(string chanId, int index, string cloudIndex, string cloudTime, DateTime time) =>
            Snapshots.OnNext(new StorageSnapshotModel(Id<ICoreChannelConfigModel>.NewId(chanId), index, cloudIndex, cloudTime, time, StoredSnapshot));

        public string SnapshotsPath { get; private set; }
        public string RecordingsPath { get; private set; }
        public void SetSnapshotsPath(string value1) => SnapshotsPath = value1;
        public void SetRecordingsPath(string value2) => RecordingsPath = value2;
    }

    public sealed class FakeHardwareInfo : IHardwareInfo
    {
        public float GetAverageCpu() => 12;
        public float[] GetCpuStates() => new float[] { 12 };
        public IObservable<CpuData> ObserveCpuData => Observable.Never<CpuData>();
    }

    public sealed class FakeConnectionDb : IConnectionDb
    {
        private int _pings;
        public int Pings => _pings;
        public void StorePing(DateTime time) => Interlocked.Increment(ref _pings);
    }
}
