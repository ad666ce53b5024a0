using System;
using System.Linq;
using System.Reactive.Linq;
using Ixnotro.Storage.Interfaces;
using Ixnotro.Storage.Interfaces.Types;
using Ixnotro.Common.Types;
using Ixnotro.Common.Models;
using Ixnotro.Communication.Common.Types;
using UtilsDisposables;
using UtilsIPC;
using System.Reactive.Subjects;
using System.Reactive.Concurrency;
using Loggers;

namespace Ixnotro.Storage.IPC
{
    public class StorageIPCServer: DisposableBase
    {
        private readonly IScheduler _ctx;
        
        private readonly PipeWrapper<ReceiveMemoryPipe<IPCValueWrapper<string  , StatisticsFiltersModel  >>> _receiveStorageGetEvents;
        public IObservable<IPCValueWrapper<string  , StatisticsFiltersModel  >> ObserveStorageGetEvents { get; }
        
        
        
        private PipeWrapper<SendMemoryPipe<IPCValueWrapper<StorageEventModel  []>>> StorageGetEvents_peplyPipe;
        private readonly PipeWrapper<ReceiveMemoryPipe<IPCValueWrapper<string  , StatisticsFiltersModel  >>> _receiveStorageGetRecordings;
        public IObservable<IPCValueWrapper<string  , StatisticsFiltersModel  >> ObserveStorageGetRecordings { get; }
        
        
        
        private PipeWrapper<SendMemoryPipe<IPCValueWrapper<MediaStoragePackModel  []>>> StorageGetRecordings_peplyPipe;
        private readonly PipeWrapper<ReceiveMemoryPipe<IPCValueWrapper<string  >>> _receiveStorageGetRules;
        public IObservable<IPCValueWrapper<string >> ObserveStorageGetRules { get; }
        
         
        
        private PipeWrapper<SendMemoryPipe<IPCValueWrapper<RuleModel  []>>> StorageGetRules_peplyPipe;
        private readonly PipeWrapper<ReceiveMemoryPipe<IPCValueWrapper<StatisticsZoneHistogramFilterModel  >>> _receiveStorageGetZoneHistograms;
        public IObservable<IPCValueWrapper<StatisticsZoneHistogramFilterModel  >> ObserveStorageGetZoneHistograms { get; }
        
        
        
        private PipeWrapper<SendMemoryPipe<IPCValueWrapper<ZoneHistogram  []>>> StorageGetZoneHistograms_peplyPipe;
        private readonly PipeWrapper<ReceiveMemoryPipe<IPCValueWrapper<StatisticsRequestSnapshotFiltersModel  >>> _receiveRequestStorageSnapshot;
        public IObservable<IPCValueWrapper<StatisticsRequestSnapshotFiltersModel  >> ObserveRequestStorageSnapshot { get; }
        

        public IObservable<bool> ObserveReady { get; }
        
        private readonly CompositeTrack _disposables = new CompositeTrack();
        
        private string _id;
        
        public StorageIPCServer(IScheduler ctx, StorageIPCServerModel retModel, string id = "") : base()
        {
            _id = id;
            _ctx = ctx;
            
            ///Input event: GetEvents
            _receiveStorageGetEvents = _disposables.AddNew(new PipeWrapper<ReceiveMemoryPipe<IPCValueWrapper<string  , StatisticsFiltersModel  >>>(ctx, () => new ReceiveMemoryPipe<IPCValueWrapper<string  , StatisticsFiltersModel  >>("StorageGetEvents" + id, 209715200, false)
            ));
            
            /// Output event reply by: GetEvents
            StorageGetEvents_peplyPipe = _disposables.AddNew(new PipeWrapper<SendMemoryPipe<IPCValueWrapper<StorageEventModel  []>>>(ctx, () => new SendMemoryPipe<IPCValueWrapper<StorageEventModel  []>>("StorageGetEvents_" + id + "_ReplayPipe", 209715200, false)
            ));
            
            ///Input event: GetRecordings
            _receiveStorageGetRecordings = _disposables.AddNew(new PipeWrapper<ReceiveMemoryPipe<IPCValueWrapper<string  , StatisticsFiltersModel  >>>(ctx, () => new ReceiveMemoryPipe<IPCValueWrapper<string  , StatisticsFiltersModel  >>("StorageGetRecordings" + id, 2097152, false)
            ));
            
            /// Output event reply by: GetRecordings
            StorageGetRecordings_peplyPipe = _disposables.AddNew(new PipeWrapper<SendMemoryPipe<IPCValueWrapper<MediaStoragePackModel  []>>>(ctx, () => new SendMemoryPipe<IPCValueWrapper<MediaStoragePackModel  []>>("StorageGetRecordings_" + id + "_ReplayPipe", 2097152, false)
            ));
            
            ///Input event: GetRules
            _receiveStorageGetRules = _disposables.AddNew(new PipeWrapper<ReceiveMemoryPipe<IPCValueWrapper<string  >>>(ctx, () => new ReceiveMemoryPipe<IPCValueWrapper<string  >>("StorageGetRules" + id, 1048576, false)
            ));
            
            /// Output event reply by: GetRules
            StorageGetRules_peplyPipe = _disposables.AddNew(new PipeWrapper<SendMemoryPipe<IPCValueWrapper<RuleModel  []>>>(ctx, () => new SendMemoryPipe<IPCValueWrapper<RuleModel  []>>("StorageGetRules_" + id + "_ReplayPipe", 1048576, false)
            ));
            
            ///Input event: GetZoneHistograms
            _receiveStorageGetZoneHistograms = _disposables.AddNew(new PipeWrapper<ReceiveMemoryPipe<IPCValueWrapper<StatisticsZoneHistogramFilterModel  >>>(ctx, () => new ReceiveMemoryPipe<IPCValueWrapper<StatisticsZoneHistogramFilterModel  >>("StorageGetZoneHistograms" + id, 1048576, false)
            ));
            
            /// Output event reply by: GetZoneHistograms
            StorageGetZoneHistograms_peplyPipe = _disposables.AddNew(new PipeWrapper<SendMemoryPipe<IPCValueWrapper<ZoneHistogram  []>>>(ctx, () => new SendMemoryPipe<IPCValueWrapper<ZoneHistogram  []>>("StorageGetZoneHistograms_" + id + "_ReplayPipe", 1048576, false)
            ));
            
            ///Input event: RequestStorageSnapshot
            _receiveRequestStorageSnapshot = _disposables.AddNew(new PipeWrapper<ReceiveMemoryPipe<IPCValueWrapper<StatisticsRequestSnapshotFiltersModel  >>>(ctx, () => new ReceiveMemoryPipe<IPCValueWrapper<StatisticsRequestSnapshotFiltersModel  >>("RequestStorageSnapshot" + id, 1048576, false)
            
            ));
            ObserveRequestStorageSnapshot = _receiveRequestStorageSnapshot.ObservePipe
                .Select(i => i.ObserveValue,e => e.Log())
                .Switch();

            _disposables.AddNew(new SerialTrack());
            var subjStorageGetEventsRepl = new Subject<IPCValueWrapper<string  , StatisticsFiltersModel  >>();
            ObserveStorageGetEvents = subjStorageGetEventsRepl;
            
            _receiveStorageGetEvents.ObservePipe
                .Select(i => i.ObserveValue,e => e.Log())
                .Switch()
                .Select(i => {
                        subjStorageGetEventsRepl.OnNext(i);
                        return new { i.Value1, i.Value2 };
                    },e => e.Log())
                .Select(i => Observable.Defer(() => retModel.RetStorageGetEvents(i.Value1, i.Value2) ?? Observable.Empty<StorageEventModel  []>())
                    .Catch<StorageEventModel  [], Exception>(e => { e.Log(); return Observable.Empty<StorageEventModel  []>(); }))
                .Concat()
                .Subscribe
                (
                    it => {
                        StorageGetEvents_peplyPipe.Pipe.Send(new IPCValueWrapper<StorageEventModel  []>(it,""));
                    },
                    e => e.Log()
                    , _disposables
                );
            _disposables.AddNew(new SerialTrack());
            var subjStorageGetRecordingsRepl = new Subject<IPCValueWrapper<string  , StatisticsFiltersModel  >>();
            ObserveStorageGetRecordings = subjStorageGetRecordingsRepl;
            
            _receiveStorageGetRecordings.ObservePipe
                .Select(i => i.ObserveValue,e => e.Log())
                .Switch()
                .Select(i => {
                        subjStorageGetRecordingsRepl.OnNext(i);
                        return new { i.Value1, i.Value2 };
                    },e => e.Log())
                .Select(i => Observable.Defer(() => retModel.RetStorageGetRecordings(i.Value1, i.Value2) ?? Observable.Empty<MediaStoragePackModel  []>())
                    .Catch<MediaStoragePackModel  [], Exception>(e => { e.Log(); return Observable.Empty<MediaStoragePackModel  []>(); }))
                .Concat()
                .Subscribe
                (
                    it => {
                        StorageGetRecordings_peplyPipe.Pipe.Send(new IPCValueWrapper<MediaStoragePackModel  []>(it,""));
                    },
                    e => e.Log()
                    , _disposables
                );
            _disposables.AddNew(new SerialTrack());
            var subjStorageGetRulesRepl = new Subject<IPCValueWrapper<string  >>();
            ObserveStorageGetRules = subjStorageGetRulesRepl;
            
            _receiveStorageGetRules.ObservePipe
                .Select(i => i.ObserveValue,e => e.Log())
                .Switch()
                .Select(i => {
                        subjStorageGetRulesRepl.OnNext(i);
                        return new { i.Value1 };
                    },e => e.Log())
                .Select(i => Observable.Defer(() => retModel.RetStorageGetRules(i.Value1) ?? Observable.Empty<RuleModel  []>())
                    .Catch<RuleModel  [], Exception>(e => { e.Log(); return Observable.Empty<RuleModel  []>(); }))
                .Concat()
                .Subscribe
                (
                    it => {
                        StorageGetRules_peplyPipe.Pipe.Send(new IPCValueWrapper<RuleModel  []>(it,""));
                    },
                    e => e.Log()
                    , _disposables
                );
            _disposables.AddNew(new SerialTrack());
            var subjStorageGetZoneHistogramsRepl = new Subject<IPCValueWrapper<StatisticsZoneHistogramFilterModel  >>();
            ObserveStorageGetZoneHistograms = subjStorageGetZoneHistogramsRepl;
            
            _receiveStorageGetZoneHistograms.ObservePipe
                .Select(i => i.ObserveValue,e => e.Log())
                .Switch()
                .Select(i => {
                        subjStorageGetZoneHistogramsRepl.OnNext(i);
                        return new { i.Value1 };
                    },e => e.Log())
                .Select(i => Observable.Defer(() => retModel.RetStorageGetZoneHistograms(i.Value1) ?? Observable.Empty<ZoneHistogram  []>())
                    .Catch<ZoneHistogram  [], Exception>(e => { e.Log(); return Observable.Empty<ZoneHistogram  []>(); }))
                .Concat()
                .Subscribe
                (
                    it => {
                        StorageGetZoneHistograms_peplyPipe.Pipe.Send(new IPCValueWrapper<ZoneHistogram  []>(it,""));
                    },
                    e => e.Log()
                    , _disposables
                );
            ObserveReady = new [] 
            {
                _receiveStorageGetEvents.ObserveReady,
                _receiveStorageGetRecordings.ObserveReady,
                _receiveStorageGetRules.ObserveReady,
                _receiveStorageGetZoneHistograms.ObserveReady,
                _receiveRequestStorageSnapshot.ObserveReady
                
                
            }
            .CombineLatest()
            .Select(_ => true);
            
        }
        
        protected override void Dispose(bool disposing)
        {
            if (!disposing)
                return;

            _disposables.Dispose(e => e.Log());
        }
        
    }
}
