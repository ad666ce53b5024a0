/*
 * Declares the IPC operations of the host contract. Each returns void, takes one argument, and
 * carries an IpcAttributes BufferSize that sizes the buffer for that call. Flags and strings
 * travel inside IpcValueWrapper, while events, heatmaps, analytics and snapshots use their own
 * model types. Sizes run from 1024 up to 20 MiB, so a payload that can outgrow its attribute needs
 * a larger value.
 */
using Ixnotro.Common.Utils.IPCPipes;
using System;
using Ixnotro.Common.Models;
using Ixnotro.Core.Configs;

namespace Player.Contracts
{
    public interface IHostContract
    {
        [IpcAttributes(BufferSize = 1024)]
        void ShowNoSignal(IpcValueWrapper<bool> nosignal);

        [IpcAttributes(BufferSize = 1024)]
        void SetStarted(IpcValueWrapper<bool> dummy);

        [IpcAttributes(BufferSize = 1024)]
        void AuthorizationRequest(IpcValueWrapper<bool> isRequired);

        [IpcAttributes(BufferSize = 1024)]
        void DoubleClickRequest(IpcValueWrapper<bool> dummy);

        [IpcAttributes(BufferSize = 1024)]
        void RemoveRequest(IpcValueWrapper<bool> dummy);

        [IpcAttributes(BufferSize = 1024)]
        void RecordingState(IpcValueWrapper<ERecStatuses> ecStat);

        //files path to be read by host may contain long "path\0path\0path\0path\0path\0" string
        [IpcAttributes(BufferSize = 20480)]
        void NewRecording(IpcValueWrapper<string> name);

        //files path to be read by host may contain long "path\0path\0path\0path\0path\0" string
        [IpcAttributes(BufferSize = 20480)]
        void RecordingDone(IpcValueWrapper<string> name);

        [IpcAttributes(BufferSize = 1024)]
        void DropRequest(IpcValueWrapper<string> dummy); 
        [IpcAttributes(BufferSize = 1048576)]
        void SetEvents(EventModelsCollection objVaEvents);
        /// <summary>
        /// 1024 * 1024 * 10 is 10,485,760, ten times the SetEvents buffer.
        /// </summary>
        [IpcAttributes(BufferSize = 1024 * 1024 * 10)]
        void SetHeatmap(HeatMapModel heatmap);
        /// <summary>
        /// 102 * 1024 is 104,448; SetSourceError below reuses this size for a plain string.
        /// </summary>
        [IpcAttributes(BufferSize = 102 * 1024)]
        void SetAnalyticsModel(AnalyticsModel model);
        [IpcAttributes(BufferSize = 102 * 1024)]
        void SetSourceError(IpcValueWrapper<string> msg);

        [IpcAttributes(BufferSize = 1024)]
        void VideoArchiveRequest(IpcValueWrapper<Guid> statServiceId);

        /// <summary>
        /// The histogram array is wrapped as a single value, so the 1048576 limit covers the whole
        /// array.
        /// </summary>
        [IpcAttributes(BufferSize = 1048576)]
        void SetHistogram(IpcValueWrapper<HistogramModel[]> histogram);

        /// <summary>
        /// 1024 * 1024 * 20 is 20,971,520, and SetTrackMap uses the same size because both take
        /// SnapshotInfo.
        /// </summary>
        [IpcAttributes(BufferSize = 1024 * 1024 * 20)]
        void SetSnapshot(SnapshotInfo inf);

        [IpcAttributes(BufferSize = 1024 * 1024 * 20)]
        void SetTrackMap(SnapshotInfo inf);
    }
}
