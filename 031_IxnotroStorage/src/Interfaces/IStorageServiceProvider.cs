/*
 * Run is handed an observable of channel arrays and returns an observable of Unit. Stored event
 * packs and snapshots come out through two separate observable properties, and the media folders
 * are set by two string setters.
 */
using System;
using System.Reactive;
using Ixnotro.Core.Interfaces;
using Ixnotro.Storage.Interfaces.Types;
using Ixnotro.Common.Models;

namespace Ixnotro.Storage.Interfaces
{

  public interface IStorageServiceProvider
  {
    IObservable<Unit> Run(IObservable<IVideoChannel[]> onsCollectionChanged);
    IObservable<StorageEventsPack> ObserveStorageEvens { get; }
    IObservable<StorageSnapshotModel> ObserveStorageSnapshot { get; }
    void RequestStoredSnapshot(string chanId, int index, string cloudIndex, string cloudTime, DateTime time);
    void SetSnapshotsPath(string value1);
    void SetRecordingsPath(string value2);
  }
}
