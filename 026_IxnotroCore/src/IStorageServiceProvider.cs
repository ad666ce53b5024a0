/*
 * Declares a provider interface with three members. Run takes a communication emitter, a stream of
 * analytics changes keyed by channel config, and a stream of video channel arrays, and returns a
 * stream of channel config ids. Two properties expose streams of storage event packs and storage
 * snapshots.
 */
using System;
using Ixnotro.Common.Models;
using Ixnotro.Common.Records;
using Ixnotro.Communication.Interfaces;
using Ixnotro.Core.Configs;
using Ixnotro.Core.Interfaces;
using Ixnotro.Storage.Interfaces.Types;
using UtilsCommon;

namespace Ixnotro.Core
{
    public interface IStorageServiceProvider
    {
        IObservable<Id<CoreChannelConfigModel>> Run(IIxnotroCommunicationEmitter emmiter,
            IObservable<KeyRecord<CoreChannelConfigModel, AnalyticsModel>> observeAnalyticsChanged,
            IObservable<IVideoChannel[]> observeChannels);

        IObservable<StorageEventsPack> ObserveStorageEvens { get; }

        IObservable<StorageSnapshotModel> ObserveStorageSnapshot { get; }
    }
}
