/*
 * Wraps a ChannelIPCServer for one channel id: messages arriving over IPC become observables on
 * this class, and outgoing Send calls are passed straight to the server. Most incoming streams
 * keep only the first value of each IPC wrapper before ReplayShare is applied; the
 * channel-settings stream keeps the whole wrapper. Analytics models sent back through
 * ReturnAnalyticsModel flow through a one-item ReplaySubject, which the server model is built
 * around in the constructor.
 */
using System;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using Ixnotro.Common.Models;
using Ixnotro.Core.Interfaces.Records;
using Ixnotro.Common.Types;
using Ixnotro.Service.IPC;
using Loggers;
using UtilsCommon;
using UtilsIPC;

namespace Ixnotro.Core.Engine
{
    class ChannelServerHost : IDisposable
    {
        /// <summary>
        /// A ReplaySubject with a buffer of 1 holds only the latest model, so a subscriber that
        /// arrives later still gets that one straight away; earlier models are dropped.
        /// </summary>
        private readonly ISubject<AnalyticsModel> _subjReturnAnalyticsModel = new ReplaySubject<AnalyticsModel>(1);
        private readonly ChannelIPCServer _ipcHost;

        #region IPC props
        public IObservable<bool> ObserveReturnAnalyticsModel { get; }

        public IObservable<bool> ObserveMainWindow { get; }
        
        public IObservable<bool> ObserveRequestAnalyticsModel { get; }

        public IObservable<IPCValueWrapper<long, SettingsType>> ObserveRequestChannelSettings { get; }

        public IObservable<bool> ObserveRequestPresetModel { get; }

        public IObservable<bool> ObserveRequestSnapshot { get; }

        public IObservable<bool> ObserveRequestTrackMap { get; }

        public IObservable<bool> ObserveResetTrackMap { get; }
        
       
        public IObservable<VideoPipeContext> ObserveVideoPipeContext { get; }

        #endregion

        public ChannelServerHost(IScheduler ctx, string id)
        {
            // The factory ignores its argument and always returns this same subject, so every
            // model pushed by ReturnAnalyticsModel reaches the server model through it.
            var model = new ChannelIPCServerModel(_ => _subjReturnAnalyticsModel);
            // The scheduler and id are passed to the server unchanged.
            _ipcHost = new ChannelIPCServer(ctx, model, id);

            // Each incoming stream keeps only Value1 of its IPC wrapper.
            ObserveReturnAnalyticsModel = _ipcHost.Observe_r_ReturnAnalyticsModel
                .Select(i => i.Value1)
                .ReplayShare();
            
            ObserveMainWindow = _ipcHost.ObserveMainWindow
                .Select(i => i.Value1)
                .ReplayShare();
            
            ObserveRequestAnalyticsModel = _ipcHost.ObserveRequestAnalyticsModel
                .Select(i => i.Value1)
                .ReplayShare();
            
            // Not projected with Select, so subscribers get both the long and the SettingsType
            // from the wrapper.
            ObserveRequestChannelSettings = _ipcHost.ObserveRequestChannelSettings.ReplayShare();
            
            ObserveRequestPresetModel = _ipcHost.ObserveRequestPresetModel
                .Select(i => i.Value1)
                .ReplayShare();
            
            ObserveRequestSnapshot = _ipcHost.ObserveRequestSnapshot
                .Select(i => i.Value1)
                .ReplayShare();
            
            ObserveRequestTrackMap = _ipcHost.ObserveRequestTrackMap
                .Select(i => i.Value1)
                .ReplayShare();
            
            ObserveResetTrackMap = _ipcHost.ObserveResetTrackMap
                .Select(i => i.Value1)
                .ReplayShare();
            

            ObserveVideoPipeContext = _ipcHost.ObserveVideoPipeContext
                .Select(i => i.Value1)
                .ReplayShare();
        }
        
        /// <summary>
        /// Logs the tripwire count, then pushes the model into the replayed subject; a null
        /// TripWires logs an empty count, while a null model throws before anything is pushed.
        /// </summary>
        internal void ReturnAnalyticsModel(AnalyticsModel model)
        {
            LoggerEx.LogDebug1($"LINES (return){model.TripWires?.Length}");
            _subjReturnAnalyticsModel.OnNext(model);
        }


        #region Ipc Publish Handlers
        internal void SendAnalyticsModel(AnalyticsModel i) => _ipcHost.SendAnalyticsModel(i);

        internal void SendPresetModel(AnalyticsInfoModel i) => _ipcHost.SendPresetModel(i);

        internal void SendDoubleClick(bool i) => _ipcHost.SendDoubleClick(i);

        internal void SendDrop(string i) => _ipcHost.SendDrop(i);

        internal void SendEvents(EventModelsCollection it) => _ipcHost.SendEvents(it);

        internal void SendName(string name) => _ipcHost.SendName(name);

        internal void SendPermission(int permissions) => _ipcHost.SendPermission(permissions);

        internal void SendRecordingState(RecordingStatusModel i) => _ipcHost.SendRecordingState(i);

        internal void SendRequestRemove(bool i) => _ipcHost.SendRequestRemove(i);

        internal void SendRequestVideoArchive(Guid i) => _ipcHost.SendRequestVideoArchive(i);

        internal void SendSnapshot(SnapshotModel i) => _ipcHost.SendSnapshot(i);

        internal void SendTrackMap(SnapshotModel i) => _ipcHost.SendTrackMap(i);
        
        #endregion
        internal void SendChannelState(ChannelStatesModel p) => _ipcHost.SendChannelState(p);
        
        /// <summary>
        /// Disposes only the IPC server.
        /// </summary>
        public void Dispose() => _ipcHost.Dispose();
    }
}
