using System;
using Ixnotro.Common.Models;
using Ixnotro.Common.Types;
using Ixnotro.Communication.Common.Types;
using Ixnotro.Core.Interfaces;
using Ixnotro.Core.Interfaces.Records;
using ValvoNia.Interfaces.Types;

namespace Ixnotro.Communication.Interfaces
{
    /// <summary>
    /// Streams of the engine's data that the cloud link sends.
    /// </summary>
    public interface IIxnotroCommunicationEmitter
    {
        IObservable<string[]> ObserveChannels { get; }
        IObservable<LicenseState> ObserveLicense { get; }
        IObservable<LocationInit> ObserveLocationInit { get; }
        IObservable<CameraInit> ObserveChannelInit { get; }
        IObservable<SnapshotModel> ObserveSnapshot { get; }
        IObservable<HeatmapModelPack> ObserveHeatmap { get; }
        IObservable<HistogramModelPack> ObserveHistogram { get; }
        IObservable<byte[]> ObserveLogs { get; }
        IObservable<ChanIdValueRecord<string>> ObserveRecordingStart { get; }
        IObservable<ChanIdValueRecord<string>> ObserveRecordingDone { get; }
        IObservable<IVideoChannel[]> ObserveChannelsCollection { get; }
        IObservable<AnalyticsEventsPack> ObserveAnalyticsEvents { get; }

        /// <summary>
        /// Sends the current location again to the present subscribers.
        /// </summary>
        void RepeatInitLocation();
    }
}
