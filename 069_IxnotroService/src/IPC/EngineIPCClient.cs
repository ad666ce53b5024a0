/*
 * Connects this process to a peer over named memory pipes: ten outgoing channels carry commands
 * and configuration, six incoming channels carry state, and ObserveReady combines the readiness of
 * all sixteen. Every pipe is built in the constructor by a factory lambda handed to a PipeWrapper
 * along with the shared scheduler. Every wrapper and per-send slot goes into one CompositeTrack,
 * which Dispose tears down. Each incoming stream is exposed as an observable that follows the
 * newest pipe instance its wrapper yields. The fire-and-forget sends wait for the first pipe the
 * wrapper yields, push one value and then clear their slot. SendGetGlobalConfig also opens a
 * private reply pipe and returns its first answer.
 */
using System;
using Ixnotro.Common.Models;
using Ixnotro.Common.Types;
using Ixnotro.Core.Interfaces;
using Ixnotro.Service.Contract;
using UtilsCommon;
using UtilsDisposables;
using UtilsIPC;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using Loggers;

namespace Ixnotro.Service.IPC
{
    public class EngineIPCClient : DisposableBase
    {
        /// <summary>
        /// Scheduler passed to every PipeWrapper. It is kept as a field because SendGetGlobalConfig
        /// builds a new reply pipe wrapper on each call.
        /// </summary>
        private readonly IScheduler _ctx;

        /// <summary>
        /// Owns every pipe wrapper and every per-send slot created in the constructor, so one
        /// Dispose call releases them all.
        /// </summary>
        private readonly CompositeTrack _disposables = new CompositeTrack();

        /// <summary>
        /// Each outgoing pipe is paired with its own SerialTrack slot. The slot holds the
        /// subscription of the latest send on that pipe that has not finished yet.
        /// </summary>
        private readonly SerialTrack _sendGetGlobalConfigDisposable;
        private readonly PipeWrapper<SendMemoryPipe<IPCValueWrapper<bool>>> _sendGetGlobalConfig;
        private readonly SerialTrack _sendUiConfigDisposable;
        private readonly PipeWrapper<SendMemoryPipe<IPCValueWrapper<UiConfigIpc>>> _sendUiConfig;
        private readonly SerialTrack _sendSetGlobalConfigDisposable;
        private readonly PipeWrapper<SendMemoryPipe<IPCValueWrapper<GlobalConfigIpc>>> _sendSetGlobalConfig;
        private readonly SerialTrack _sendSetGlobalStoragesPathDisposable;
        private readonly PipeWrapper<SendMemoryPipe<IPCValueWrapper<string,string>>> _sendSetGlobalStoragesPath;
        private readonly SerialTrack _sendRequestInitializeDisposable;
        private readonly PipeWrapper<SendMemoryPipe<IPCValueWrapper<bool>>> _sendRequestInitialize;
        private readonly SerialTrack _sendChannelCredentialsDisposable;
        private readonly PipeWrapper<SendMemoryPipe<IPCValueWrapper<string,Credentials>>> _sendChannelCredentials;
        private readonly SerialTrack _sendDeleteVideoChannelDisposable;
        private readonly PipeWrapper<SendMemoryPipe<IPCValueWrapper<string,bool>>> _sendDeleteVideoChannel;
        private readonly SerialTrack _sendPingUiDisposable;
        private readonly PipeWrapper<SendMemoryPipe<IPCValueWrapper<bool>>> _sendPingUi;
        private readonly SerialTrack _sendRecentEventsTypesDisposable;
        private readonly PipeWrapper<SendMemoryPipe<IPCValueWrapper<EventTypeModels[]>>> _sendRecentEventsTypes;
        private readonly SerialTrack _sendCreateNewChannelDisposable;
        private readonly PipeWrapper<SendMemoryPipe<IPCValueWrapper<CoreChannelConfigModelIpc>>> _sendCreateNewChannel;

        /// <summary>
        /// Incoming pipes. Their values reach callers only through the matching Observe properties
        /// below.
        /// </summary>
        private readonly PipeWrapper<ReceiveMemoryPipe<IPCValueWrapper<ChannelUiInf[]>>> _receiveCollectionChanged; 
        private readonly PipeWrapper<ReceiveMemoryPipe<IPCValueWrapper<bool>>> _receiveInitialised; 
        private readonly PipeWrapper<ReceiveMemoryPipe<IPCValueWrapper<bool>>> _receiveIsOnline; 
        private readonly PipeWrapper<ReceiveMemoryPipe<IPCValueWrapper<string[]>>> _receiveWebCameras; 
        private readonly PipeWrapper<ReceiveMemoryPipe<IPCValueWrapper<GlobalConfigIpc>>> _receiveGlobalConfig; 
        private readonly PipeWrapper<ReceiveMemoryPipe<IPCValueWrapper<bool>>> _receiveRequestUiConfig; 

        /// <summary>
        /// Each of these streams follows the current pipe of its wrapper. When the wrapper yields a
        /// new pipe instance, Switch moves the subscription to that pipe's values and drops the
        /// previous one.
        /// </summary>
        public IObservable<IPCValueWrapper<ChannelUiInf[]>> ObserveCollectionChanged { get; }
        public IObservable<IPCValueWrapper<bool>> ObserveInitialised { get; }
        public IObservable<IPCValueWrapper<bool>> ObserveIsOnline { get; }
        public IObservable<IPCValueWrapper<string[]>> ObserveWebCameras { get; }
        public IObservable<IPCValueWrapper<GlobalConfigIpc>> ObserveGlobalConfig { get; }
        public IObservable<IPCValueWrapper<bool>> ObserveRequestUiConfig { get; }

        /// <summary>
        /// Stays silent until every pipe wrapper, sending and receiving, has reported readiness at
        /// least once.
        /// </summary>
        public IObservable<bool> ObserveReady { get; }

        /// <summary>
        /// Suffix appended to every pipe name. It is also used in the reply pipe name built by
        /// SendGetGlobalConfig.
        /// </summary>
        private string _id;

        public EngineIPCClient(
            IScheduler ctx,
            string id ="")
            : base((string)null)
        {
            // Every pipe name is a fixed prefix plus id, so clients with different ids open
            // separate pipes. For example, id "A" gives "GetGlobalConfigA", while the default
            // empty id leaves the bare prefix.
            _id = id;
            _ctx = ctx;
            // The constructor does not open pipes itself. Each wrapper receives a lambda that
            // creates the pipe, so creation happens inside the wrapper on the scheduler.
            _sendGetGlobalConfigDisposable =_disposables.AddNew(new SerialTrack());
            _sendGetGlobalConfig=_disposables.AddNew(new PipeWrapper<SendMemoryPipe<IPCValueWrapper<bool>>>(ctx,()=>new SendMemoryPipe<IPCValueWrapper<bool>>("GetGlobalConfig"+ id, 1048576, true))); 
            _sendUiConfigDisposable =_disposables.AddNew(new SerialTrack());
            _sendUiConfig=_disposables.AddNew(new PipeWrapper<SendMemoryPipe<IPCValueWrapper<UiConfigIpc>>>(ctx,()=>new SendMemoryPipe<IPCValueWrapper<UiConfigIpc>>("UiConfig"+ id, 1048576, true))); 
            _sendSetGlobalConfigDisposable =_disposables.AddNew(new SerialTrack());
            _sendSetGlobalConfig=_disposables.AddNew(new PipeWrapper<SendMemoryPipe<IPCValueWrapper<GlobalConfigIpc>>>(ctx,()=>new SendMemoryPipe<IPCValueWrapper<GlobalConfigIpc>>("SetGlobalConfig"+ id, 1048576, true))); 
            _sendSetGlobalStoragesPathDisposable =_disposables.AddNew(new SerialTrack());
            _sendSetGlobalStoragesPath=_disposables.AddNew(new PipeWrapper<SendMemoryPipe<IPCValueWrapper<string,string>>>(ctx,()=>new SendMemoryPipe<IPCValueWrapper<string,string>>("SetGlobalStoragesPath"+ id, 1048576, true))); 
            _sendRequestInitializeDisposable =_disposables.AddNew(new SerialTrack());
            _sendRequestInitialize=_disposables.AddNew(new PipeWrapper<SendMemoryPipe<IPCValueWrapper<bool>>>(ctx,()=>new SendMemoryPipe<IPCValueWrapper<bool>>("RequestInitialize"+ id, 1024, true))); 
            _sendChannelCredentialsDisposable =_disposables.AddNew(new SerialTrack());
            _sendChannelCredentials=_disposables.AddNew(new PipeWrapper<SendMemoryPipe<IPCValueWrapper<string,Credentials>>>(ctx,()=>new SendMemoryPipe<IPCValueWrapper<string, Credentials>>("ChannelCredentials"+ id, 10240, true))); 
            _sendDeleteVideoChannelDisposable =_disposables.AddNew(new SerialTrack());
            _sendDeleteVideoChannel=_disposables.AddNew(new PipeWrapper<SendMemoryPipe<IPCValueWrapper<string,bool>>>(ctx,()=>new SendMemoryPipe<IPCValueWrapper<string, bool>>("DeleteVideoChannel"+ id, 10240, true))); 
            _sendPingUiDisposable =_disposables.AddNew(new SerialTrack());
            _sendPingUi=_disposables.AddNew(new PipeWrapper<SendMemoryPipe<IPCValueWrapper<bool>>>(ctx,()=>new SendMemoryPipe<IPCValueWrapper<bool>>("PingUi"+ id, 1024, true))); 
            _sendRecentEventsTypesDisposable =_disposables.AddNew(new SerialTrack());
            _sendRecentEventsTypes=_disposables.AddNew(new PipeWrapper<SendMemoryPipe<IPCValueWrapper<EventTypeModels[]>>>(ctx,()=>new SendMemoryPipe<IPCValueWrapper<EventTypeModels[]>>("RecentEventsTypes"+ id, 1048576, true))); 
            _sendCreateNewChannelDisposable =_disposables.AddNew(new SerialTrack());
            _sendCreateNewChannel=_disposables.AddNew(new PipeWrapper<SendMemoryPipe<IPCValueWrapper<CoreChannelConfigModelIpc>>>(ctx,()=>new SendMemoryPipe<IPCValueWrapper<CoreChannelConfigModelIpc>>("CreateNewChannel"+ id, 1048576, true))); 
            // The receive pipes take a fourth constructor argument, unlike the send pipes. It is
            // true for the three bool channels and false for the others.
            _receiveCollectionChanged=_disposables.AddNew(new PipeWrapper<ReceiveMemoryPipe<IPCValueWrapper<ChannelUiInf[]>>>(ctx,()=>new ReceiveMemoryPipe<IPCValueWrapper<ChannelUiInf[]>>("CollectionChanged"+ id, 2097152, true,false))); 
            _receiveInitialised=_disposables.AddNew(new PipeWrapper<ReceiveMemoryPipe<IPCValueWrapper<bool>>>(ctx,()=>new ReceiveMemoryPipe<IPCValueWrapper<bool>>("Initialised"+ id, 1024, true,true))); 
            _receiveIsOnline=_disposables.AddNew(new PipeWrapper<ReceiveMemoryPipe<IPCValueWrapper<bool>>>(ctx,()=>new ReceiveMemoryPipe<IPCValueWrapper<bool>>("IsOnline"+ id, 1024, true,true))); 
            _receiveWebCameras=_disposables.AddNew(new PipeWrapper<ReceiveMemoryPipe<IPCValueWrapper<string[]>>>(ctx,()=>new ReceiveMemoryPipe<IPCValueWrapper<string[]>>("WebCameras"+ id, 1048576, true,false))); 
            _receiveGlobalConfig=_disposables.AddNew(new PipeWrapper<ReceiveMemoryPipe<IPCValueWrapper<GlobalConfigIpc>>>(ctx,()=>new ReceiveMemoryPipe<IPCValueWrapper<GlobalConfigIpc>>("GlobalConfig"+ id, 1048576, true,false))); 
            _receiveRequestUiConfig=_disposables.AddNew(new PipeWrapper<ReceiveMemoryPipe<IPCValueWrapper<bool>>>(ctx,()=>new ReceiveMemoryPipe<IPCValueWrapper<bool>>("RequestUiConfig"+ id, 1024, true,true))); 
            // The second lambda of this Select overload logs errors from the pipe stream.
            ObserveCollectionChanged= _receiveCollectionChanged.ObservePipe.Select(i=>i.ObserveValue, e=>e.Log()).Switch();
            ObserveInitialised= _receiveInitialised.ObservePipe.Select(i=>i.ObserveValue, e=>e.Log()).Switch();
            ObserveIsOnline= _receiveIsOnline.ObservePipe.Select(i=>i.ObserveValue, e=>e.Log()).Switch();
            ObserveWebCameras= _receiveWebCameras.ObservePipe.Select(i=>i.ObserveValue, e=>e.Log()).Switch();
            ObserveGlobalConfig= _receiveGlobalConfig.ObservePipe.Select(i=>i.ObserveValue, e=>e.Log()).Switch();
            ObserveRequestUiConfig= _receiveRequestUiConfig.ObservePipe.Select(i=>i.ObserveValue, e=>e.Log()).Switch();
            // ObserveReady emits nothing until every one of the sixteen pipes has reported
            // readiness at least once. After that, on every change of any of them, it yields true
            // only when all of them are ready.
            ObserveReady = new[]
                {
                _receiveCollectionChanged.ObserveReady
                , _receiveInitialised.ObserveReady
                , _receiveIsOnline.ObserveReady
                , _receiveWebCameras.ObserveReady
                , _receiveGlobalConfig.ObserveReady
                , _receiveRequestUiConfig.ObserveReady
                , _sendGetGlobalConfig.ObserveReady
                , _sendUiConfig.ObserveReady
                , _sendSetGlobalConfig.ObserveReady
                , _sendSetGlobalStoragesPath.ObserveReady
                , _sendRequestInitialize.ObserveReady
                , _sendChannelCredentials.ObserveReady
                , _sendDeleteVideoChannel.ObserveReady
                , _sendPingUi.ObserveReady
                , _sendRecentEventsTypes.ObserveReady
                , _sendCreateNewChannel.ObserveReady
                }
                .CombineLatest(l => !l.Contains(false));
        }

        public void SendUiConfig(UiConfigIpc value1)
        {
            // Emptying the slot before assigning means it only ever refers to the newest pending
            // send of this method. The value passed in an earlier call is not queued alongside it.
            _sendUiConfigDisposable.Disposable = null;
            // Take(1) sends on the first pipe the wrapper yields, then completes. That completion
            // triggers FinallySafe, which empties the slot again so no finished subscription stays
            // in it.
            _sendUiConfigDisposable.Disposable = _sendUiConfig.ObservePipe
                .Take(1)
                .FinallySafe(()=> _sendUiConfigDisposable.Disposable = null,e=>e.Log())
                .Subscribe(it=>it.Send(new IPCValueWrapper<UiConfigIpc>(value1)), e=>e.Log()) ;
        }
        /// <summary>
        /// Follows the same slot-clear, Take(1), send-once pattern as SendUiConfig.
        /// </summary>
        public void SendSetGlobalConfig(GlobalConfigIpc value1)
        {
            _sendSetGlobalConfigDisposable.Disposable = null;
            _sendSetGlobalConfigDisposable.Disposable = _sendSetGlobalConfig.ObservePipe
                .Take(1)
                .FinallySafe(()=> _sendSetGlobalConfigDisposable.Disposable = null,e=>e.Log())
                .Subscribe(it=>it.Send(new IPCValueWrapper<GlobalConfigIpc>(value1)), e=>e.Log()) ;
        }
        /// <summary>
        /// Both strings travel together in one two-value wrapper, so the peer receives them as a
        /// single message.
        /// </summary>
        public void SendSetGlobalStoragesPath(string value1, string value2)
        {
            _sendSetGlobalStoragesPathDisposable.Disposable = null;
            _sendSetGlobalStoragesPathDisposable.Disposable = _sendSetGlobalStoragesPath.ObservePipe
                .Take(1)
                .FinallySafe(()=> _sendSetGlobalStoragesPathDisposable.Disposable = null,e=>e.Log())
                .Subscribe(it=>it.Send(new IPCValueWrapper<string, string>(value1, value2)), e=>e.Log()) ;
        }
        /// <summary>
        /// Follows the same pattern as the other sends, on the RequestInitialize pipe.
        /// </summary>
        public void SendRequestInitialize(bool value1)
        {
            _sendRequestInitializeDisposable.Disposable = null;
            _sendRequestInitializeDisposable.Disposable = _sendRequestInitialize.ObservePipe
                .Take(1)
                .FinallySafe(()=> _sendRequestInitializeDisposable.Disposable = null,e=>e.Log())
                .Subscribe(it=>it.Send(new IPCValueWrapper<bool>(value1)), e=>e.Log()) ;
        }
        /// <summary>
        /// The channel key and its Credentials are sent as one two-value wrapper on their own pipe.
        /// </summary>
        public void SendChannelCredentials(string value1, Credentials value2)
        {
            _sendChannelCredentialsDisposable.Disposable = null;
            _sendChannelCredentialsDisposable.Disposable = _sendChannelCredentials.ObservePipe
                .Take(1)
                .FinallySafe(()=> _sendChannelCredentialsDisposable.Disposable = null,e=>e.Log())
                .Subscribe(it=>it.Send(new IPCValueWrapper<string, Credentials>(value1, value2)), e=>e.Log()) ;
        }
        /// <summary>
        /// The channel key and the bool flag are sent together as one message.
        /// </summary>
        public void SendDeleteVideoChannel(string value1, bool value2)
        {
            _sendDeleteVideoChannelDisposable.Disposable = null;
            _sendDeleteVideoChannelDisposable.Disposable = _sendDeleteVideoChannel.ObservePipe
                .Take(1)
                .FinallySafe(()=> _sendDeleteVideoChannelDisposable.Disposable = null,e=>e.Log())
                .Subscribe(it=>it.Send(new IPCValueWrapper<string, bool>(value1, value2)), e=>e.Log()) ;
        }
        /// <summary>
        /// Follows the same pattern as the other sends, on the PingUi pipe.
        /// </summary>
        public void SendPingUi(bool value1)
        {
            _sendPingUiDisposable.Disposable = null;
            _sendPingUiDisposable.Disposable = _sendPingUi.ObservePipe
                .Take(1)
                .FinallySafe(()=> _sendPingUiDisposable.Disposable = null,e=>e.Log())
                .Subscribe(it=>it.Send(new IPCValueWrapper<bool>(value1)), e=>e.Log()) ;
        }
        /// <summary>
        /// The whole array is wrapped and sent as one message.
        /// </summary>
        public void SendRecentEventsTypes(EventTypeModels[] value1)
        {
            _sendRecentEventsTypesDisposable.Disposable = null;
            _sendRecentEventsTypesDisposable.Disposable = _sendRecentEventsTypes.ObservePipe
                .Take(1)
                .FinallySafe(()=> _sendRecentEventsTypesDisposable.Disposable = null,e=>e.Log())
                .Subscribe(it=>it.Send(new IPCValueWrapper<EventTypeModels[]>(value1)), e=>e.Log()) ;
        }
        /// <summary>
        /// Follows the same pattern as the other sends, on the CreateNewChannel pipe.
        /// </summary>
        public void SendCreateNewChannel(CoreChannelConfigModelIpc value1)
        {
            _sendCreateNewChannelDisposable.Disposable = null;
            _sendCreateNewChannelDisposable.Disposable = _sendCreateNewChannel.ObservePipe
                .Take(1)
                .FinallySafe(()=> _sendCreateNewChannelDisposable.Disposable = null,e=>e.Log())
                .Subscribe(it=>it.Send(new IPCValueWrapper<CoreChannelConfigModelIpc>(value1)), e=>e.Log()) ;
        }
        /// <summary>
        /// Unlike the other sends, this one returns an observable for the answer. The result is a
        /// plain Subject, which does not replay, so a caller that subscribes after the reply has
        /// arrived receives nothing.
        /// </summary>
        public IObservable<GlobalConfigIpc> SendGetGlobalConfig(bool value1)
        {
            // The reply pipe name has its own shape. With id "A" it is
            // "GetGlobalConfig_A_ReplayPipe", and with the default empty id it is
            // "GetGlobalConfig__ReplayPipe".
            var id = $"GetGlobalConfig_{_id}_ReplayPipe";
            // Groups everything belonging to this single request, the reply pipe wrapper and both
            // subscriptions, so the slot can release them as one unit.
            var disp = new CompositeTrack();
            _sendGetGlobalConfigDisposable.Disposable = null;
            // The slot now holds this request's group, putting it in place of whatever group an
            // earlier call left in the slot.
            _sendGetGlobalConfigDisposable.Disposable = disp;
            var retSubj = new Subject<GlobalConfigIpc>();
            bool reset =true;
            // A new reply pipe wrapper is created on every call. Its last argument comes from
            // reset, which is always true here.
            var replPipe = disp.AddNew(new PipeWrapper<ReceiveMemoryPipe<IPCValueWrapper<GlobalConfigIpc>>>(_ctx,()=>new ReceiveMemoryPipe<IPCValueWrapper<GlobalConfigIpc>>(id, 1048576, true,reset))); 
            // Adding the subscription to disp lets a later call or Dispose cancel a request that
            // has not yet been sent. The request goes out only once the reply pipe is open and
            // listened to, and the first answer on it goes to the caller.
            _sendGetGlobalConfig.ObservePipe
                .Take(1)
                .Zip(replPipe.ObservePipe.Take(1), (it, repl) => (it, repl))
                .Subscribe(p =>
                {
                    // The reply subscription is made before Send, so an answer cannot arrive
                    // unheard. Take(1) passes on only Value1 of the first reply and then completes
                    // retSubj, ending the caller's stream after one value.
                    disp.AddNew(p.repl.ObserveValue.Take(1).Select(v => v.Value1).Subscribe(retSubj));
                    p.it.Send(new IPCValueWrapper<bool>(value1));
                }, e=>e.Log(), disp) ;
            return retSubj;
        }
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Failures while disposing the tracked pipes and slots are logged rather than
                // thrown. Nothing is released when disposing is false.
                _disposables.Dispose(e=>e.Log());
            }
        }
    }
}
