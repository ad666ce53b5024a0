namespace Ixnotro.Storage.IPC {
    using System;
    using System.Linq;
    using System.Reactive.Linq;
    using System.Reactive.Subjects;
    
    using Ixnotro.Common;
    using Ixnotro.Common.Types;
    using Ixnotro.Common.Models;
    using Ixnotro.Communication.Common.Types;
    using Ixnotro.Storage.Interfaces.Types;
    using UtilsCommon;
    using UtilsDisposables;
    using UtilsIPC;
    using Loggers;

    public class StorageIPCClient : DisposableBase {
        private readonly System.Reactive.Concurrency.IScheduler? _ctx;
        private readonly SerialTrack? _sendStorageGetEventsDisposable;
        private readonly PipeWrapper<SendMemoryPipe<IPCValueWrapper<string, StatisticsFiltersModel>>>? _sendStorageGetEvents;
        private readonly SerialTrack? _sendStorageGetRecordingsDisposable;
        private readonly PipeWrapper<SendMemoryPipe<IPCValueWrapper<string, StatisticsFiltersModel>>>? _sendStorageGetRecordings;
        private readonly SerialTrack? _sendStorageGetRulesDisposable;
        private readonly PipeWrapper<SendMemoryPipe<IPCValueWrapper<string>>>? _sendStorageGetRules;
        private readonly SerialTrack? _sendStorageGetZoneHistogramsDisposable;
        private readonly PipeWrapper<SendMemoryPipe<IPCValueWrapper<StatisticsZoneHistogramFilterModel>>>? _sendStorageGetZoneHistograms;
        private readonly SerialTrack? _sendRequestStorageSnapshotDisposable;
        private readonly PipeWrapper<SendMemoryPipe<IPCValueWrapper<StatisticsRequestSnapshotFiltersModel>>>? _sendRequestStorageSnapshot;
        private readonly CompositeTrack _disposables = new();
        private string _id;
        public StorageIPCClient(System.Reactive.Concurrency.IScheduler ctx, string id = "") : base() {
            _id = id;
            _ctx = ctx;
            _sendStorageGetEventsDisposable = _disposables.AddNew<SerialTrack>(new());
            _sendStorageGetEvents = _disposables.AddNew(new PipeWrapper<SendMemoryPipe<IPCValueWrapper<string, StatisticsFiltersModel>>>(ctx, () => new SendMemoryPipe<IPCValueWrapper<string, StatisticsFiltersModel>>("StorageGetEvents" + id, 209715200, true)));
            _sendStorageGetRecordingsDisposable = _disposables.AddNew<SerialTrack>(new());
            _sendStorageGetRecordings = _disposables.AddNew(new PipeWrapper<SendMemoryPipe<IPCValueWrapper<string, StatisticsFiltersModel>>>(ctx, () => new SendMemoryPipe<IPCValueWrapper<string, StatisticsFiltersModel>>("StorageGetRecordings" + id, 2097152, true)));
            _sendStorageGetRulesDisposable = _disposables.AddNew<SerialTrack>(new());
            _sendStorageGetRules = _disposables.AddNew(new PipeWrapper<SendMemoryPipe<IPCValueWrapper<string>>>(ctx, () => new SendMemoryPipe<IPCValueWrapper<string>>("StorageGetRules" + id, 1048576, true)));
            _sendStorageGetZoneHistogramsDisposable = _disposables.AddNew<SerialTrack>(new());
            _sendStorageGetZoneHistograms = _disposables.AddNew(new PipeWrapper<SendMemoryPipe<IPCValueWrapper<StatisticsZoneHistogramFilterModel>>>(ctx, () => new SendMemoryPipe<IPCValueWrapper<StatisticsZoneHistogramFilterModel>>("StorageGetZoneHistograms" + id, 1048576, true)));
            _sendRequestStorageSnapshotDisposable = _disposables.AddNew<SerialTrack>(new());
            _sendRequestStorageSnapshot = _disposables.AddNew(new PipeWrapper<SendMemoryPipe<IPCValueWrapper<StatisticsRequestSnapshotFiltersModel>>>(ctx, () => new SendMemoryPipe<IPCValueWrapper<StatisticsRequestSnapshotFiltersModel>>("RequestStorageSnapshot" + id, 1048576, true)));
            ObserveReady = System.Reactive.Linq.Observable.CombineLatest(_sendStorageGetEvents.ObserveReady, _sendStorageGetRecordings.ObserveReady, _sendStorageGetRules.ObserveReady, _sendStorageGetZoneHistograms.ObserveReady, _sendRequestStorageSnapshot.ObserveReady).Select(_ => true);
        }

        public System.IObservable<bool> ObserveReady { get; }

        public void SendRequestStorageSnapshot(StatisticsRequestSnapshotFiltersModel value1) {
            _sendRequestStorageSnapshotDisposable!.Disposable = null;
            _sendRequestStorageSnapshotDisposable!.Disposable = _sendRequestStorageSnapshot!.ObservePipe.Take(1).FinallySafe(() => {
                _sendRequestStorageSnapshotDisposable.Disposable = null;
            }, (e) => { LoggerEx.Log(e); }).Subscribe((it) => { it.Send(new IPCValueWrapper<StatisticsRequestSnapshotFiltersModel>(value1, "")); }, (e) => { LoggerEx.Log(e); });
        }


        public System.IObservable<StorageEventModel[]> SendStorageGetEvents(string value1, StatisticsFiltersModel value2) {
            var id = "StorageGetEvents_" + _id + "_ReplayPipe";
            CompositeTrack disp = new();
            _sendStorageGetEventsDisposable!.Disposable = null;
            _sendStorageGetEventsDisposable!.Disposable = disp;
            Subject<StorageEventModel[]> retSubj = new Subject<StorageEventModel[]>();
            bool reset = true;
            PipeWrapper<ReceiveMemoryPipe<IPCValueWrapper<StorageEventModel[]>>> replPipe = disp!.AddNew(new PipeWrapper<ReceiveMemoryPipe<IPCValueWrapper<StorageEventModel[]>>>(_ctx!, () => new ReceiveMemoryPipe<IPCValueWrapper<StorageEventModel[]>>(id, 209715200, true, reset)));
            // The request goes out only once the reply pipe is open and listened to, so a quick answer is not lost.
            SafeEx.Subscribe(_sendStorageGetEvents!.ObservePipe.Take(1).Zip(replPipe.ObservePipe.Take(1), (it, repl) => (it, repl)), (pair) => {
                var it = pair.it;
                disp.AddNew(pair.repl.ObserveValue.Take(1).Select(v => v.Value1).FinallySafe(() => {
                    _sendStorageGetEventsDisposable.Disposable = null;
                }, (e) => { retSubj.OnCompleted(); LoggerEx.Log(e); }).Subscribe(retSubj));
                it.Send(new IPCValueWrapper<string, StatisticsFiltersModel>(value1, value2, id));
            }, (e) => { LoggerEx.Log(e); }, disp);
            return retSubj;
        }

        public System.IObservable<MediaStoragePackModel[]> SendStorageGetRecordings(string value1, StatisticsFiltersModel value2) {
            var id = "StorageGetRecordings_" + _id + "_ReplayPipe";
            CompositeTrack disp = new();
            _sendStorageGetRecordingsDisposable!.Disposable = null;
            _sendStorageGetRecordingsDisposable!.Disposable = disp;
            Subject<MediaStoragePackModel[]> retSubj = new Subject<MediaStoragePackModel[]>();
            bool reset = true;
            PipeWrapper<ReceiveMemoryPipe<IPCValueWrapper<MediaStoragePackModel[]>>> replPipe = disp!.AddNew(new PipeWrapper<ReceiveMemoryPipe<IPCValueWrapper<MediaStoragePackModel[]>>>(_ctx!, () => new ReceiveMemoryPipe<IPCValueWrapper<MediaStoragePackModel[]>>(id, 2097152, true, reset)));
            // The request goes out only once the reply pipe is open and listened to, so a quick answer is not lost.
            SafeEx.Subscribe(_sendStorageGetRecordings!.ObservePipe.Take(1).Zip(replPipe.ObservePipe.Take(1), (it, repl) => (it, repl)), (pair) => {
                var it = pair.it;
                disp.AddNew(pair.repl.ObserveValue.Take(1).Select(v => v.Value1).FinallySafe(() => {
                    _sendStorageGetRecordingsDisposable.Disposable = null;
                }, (e) => { retSubj.OnCompleted(); LoggerEx.Log(e); }).Subscribe(retSubj));
                it.Send(new IPCValueWrapper<string, StatisticsFiltersModel>(value1, value2, id));
            }, (e) => { LoggerEx.Log(e); }, disp);
            return retSubj;
        }

        public System.IObservable<RuleModel[]> SendStorageGetRules(string value1) {
            var id = "StorageGetRules_" + _id + "_ReplayPipe";
            CompositeTrack disp = new();
            _sendStorageGetRulesDisposable!.Disposable = null;
            _sendStorageGetRulesDisposable!.Disposable = disp;
            Subject<RuleModel[]> retSubj = new Subject<RuleModel[]>();
            bool reset = true;
            PipeWrapper<ReceiveMemoryPipe<IPCValueWrapper<RuleModel[]>>> replPipe = disp!.AddNew(new PipeWrapper<ReceiveMemoryPipe<IPCValueWrapper<RuleModel[]>>>(_ctx!, () => new ReceiveMemoryPipe<IPCValueWrapper<RuleModel[]>>(id, 1048576, true, reset)));
            // The request goes out only once the reply pipe is open and listened to, so a quick answer is not lost.
            SafeEx.Subscribe(_sendStorageGetRules!.ObservePipe.Take(1).Zip(replPipe.ObservePipe.Take(1), (it, repl) => (it, repl)), (pair) => {
                var it = pair.it;
                disp.AddNew(pair.repl.ObserveValue.Take(1).Select(v => v.Value1).FinallySafe(() => {
                    _sendStorageGetRulesDisposable.Disposable = null;
                }, (e) => { retSubj.OnCompleted(); LoggerEx.Log(e); }).Subscribe(retSubj));
                it.Send(new IPCValueWrapper<string>(value1, id));
            }, (e) => { LoggerEx.Log(e); }, disp);
            return retSubj;
        }

        public System.IObservable<ZoneHistogram[]> SendStorageGetZoneHistograms(StatisticsZoneHistogramFilterModel value1) {
            var id = "StorageGetZoneHistograms_" + _id + "_ReplayPipe";
            CompositeTrack disp = new();
            _sendStorageGetZoneHistogramsDisposable!.Disposable = null;
            _sendStorageGetZoneHistogramsDisposable!.Disposable = disp;
            Subject<ZoneHistogram[]> retSubj = new Subject<ZoneHistogram[]>();
            bool reset = true;
            PipeWrapper<ReceiveMemoryPipe<IPCValueWrapper<ZoneHistogram[]>>> replPipe = disp!.AddNew(new PipeWrapper<ReceiveMemoryPipe<IPCValueWrapper<ZoneHistogram[]>>>(_ctx!, () => new ReceiveMemoryPipe<IPCValueWrapper<ZoneHistogram[]>>(id, 1048576, true, reset)));
            // The request goes out only once the reply pipe is open and listened to, so a quick answer is not lost.
            SafeEx.Subscribe(_sendStorageGetZoneHistograms!.ObservePipe.Take(1).Zip(replPipe.ObservePipe.Take(1), (it, repl) => (it, repl)), (pair) => {
                var it = pair.it;
                disp.AddNew(pair.repl.ObserveValue.Take(1).Select(v => v.Value1).FinallySafe(() => {
                    _sendStorageGetZoneHistogramsDisposable.Disposable = null;
                }, (e) => { retSubj.OnCompleted(); LoggerEx.Log(e); }).Subscribe(retSubj));
                it.Send(new IPCValueWrapper<StatisticsZoneHistogramFilterModel>(value1, id));
            }, (e) => { LoggerEx.Log(e); }, disp);
            return retSubj;
        }

        protected override void Dispose(bool disposing) {
            if (!disposing)
                return;
            _disposables.Dispose((e) => { LoggerEx.Log(e); });
        }
    }
}
