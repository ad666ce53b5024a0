using System;
using System.Reactive.Linq;
using System.Reactive.Concurrency;
using Loggers;
using UtilsCommon;
using UtilsIPC;
using UtilsDisposables;
using Ixnotro.Service.Contract;
using Ixnotro.Common.Models;

namespace Ixnotro.Service.IPC
{
 public class ServiceIpcInfoServer : DisposableBase
      { 
          private readonly IScheduler _ctx;
           private readonly SerialTrack _sendCollectionInoChangedDisposable;
          private readonly PipeWrapper<SendMemoryPipe<IPCValueWrapper<ChannelStateInf[] >>> _sendCollectionInoChanged;
                       private readonly SerialTrack _sendInfoLocationPermissionsDisposable;
          private readonly PipeWrapper<SendMemoryPipe<IPCValueWrapper<UInt32 >>> _sendInfoLocationPermissions;
                       private readonly SerialTrack _sendIsUiPasswordDisposable;
          private readonly PipeWrapper<SendMemoryPipe<IPCValueWrapper<Boolean >>> _sendIsUiPassword;
                       private readonly SerialTrack _sendInfoPingDisposable;
          private readonly PipeWrapper<SendMemoryPipe<IPCValueWrapper<Boolean >>> _sendInfoPing;
                       private readonly SerialTrack _sendInfoIsOnlineDisposable;
          private readonly PipeWrapper<SendMemoryPipe<IPCValueWrapper<Boolean >>> _sendInfoIsOnline;
                       private readonly PipeWrapper<ReceiveMemoryPipe<IPCValueWrapper<Boolean >>> _receiveAskChanges;
                       private readonly PipeWrapper<ReceiveMemoryPipe<IPCValueWrapper<InfoSettingsRequest >>> _receiveInfoRequestSettings;
                       private readonly PipeWrapper<ReceiveMemoryPipe<IPCValueWrapper<Boolean >>> _receiveAskPermissions;
           private string _id;
      public IObservable<IPCValueWrapper<Boolean >> ObserveAskChanges { get; }
         public IObservable<IPCValueWrapper<InfoSettingsRequest >> ObserveInfoRequestSettings { get; }
         public IObservable<IPCValueWrapper<Boolean >> ObserveAskPermissions { get; }
       public IObservable<bool> ObserveReady { get; }
        
          private readonly CompositeTrack _disposables = new CompositeTrack();
         
          public ServiceIpcInfoServer(IScheduler ctx, string id = "" )
          {
          	_id = id;
          	_ctx = ctx;
                  _sendCollectionInoChangedDisposable = _disposables.AddNew( new SerialTrack());
                    _sendCollectionInoChanged = _disposables.AddNew(new PipeWrapper<SendMemoryPipe<IPCValueWrapper<ChannelStateInf[] >>>(ctx, () => { return new SendMemoryPipe<IPCValueWrapper<ChannelStateInf[] >>( "CollectionInoChanged" + id , 2097152 ); }));
                       _sendInfoLocationPermissionsDisposable = _disposables.AddNew( new SerialTrack());
                    _sendInfoLocationPermissions = _disposables.AddNew(new PipeWrapper<SendMemoryPipe<IPCValueWrapper<UInt32 >>>(ctx, () => { return new SendMemoryPipe<IPCValueWrapper<UInt32 >>( "InfoLocationPermissions" + id , 1024 ); }));
                       _sendIsUiPasswordDisposable = _disposables.AddNew( new SerialTrack());
                    _sendIsUiPassword = _disposables.AddNew(new PipeWrapper<SendMemoryPipe<IPCValueWrapper<Boolean >>>(ctx, () => { return new SendMemoryPipe<IPCValueWrapper<Boolean >>( "IsUiPassword" + id , 1024 ); }));
                       _sendInfoPingDisposable = _disposables.AddNew( new SerialTrack());
                    _sendInfoPing = _disposables.AddNew(new PipeWrapper<SendMemoryPipe<IPCValueWrapper<Boolean >>>(ctx, () => { return new SendMemoryPipe<IPCValueWrapper<Boolean >>( "InfoPing" + id , 1024 ); }));
                       _sendInfoIsOnlineDisposable = _disposables.AddNew( new SerialTrack());
                    _sendInfoIsOnline = _disposables.AddNew(new PipeWrapper<SendMemoryPipe<IPCValueWrapper<Boolean >>>(ctx, () => { return new SendMemoryPipe<IPCValueWrapper<Boolean >>( "InfoIsOnline" + id , 1024 ); }));
                       _receiveAskChanges = _disposables.AddNew(new PipeWrapper<ReceiveMemoryPipe<IPCValueWrapper<Boolean >>>(ctx, () => { return new ReceiveMemoryPipe<IPCValueWrapper<Boolean >>( "AskChanges" + id , 1024 , false ); }));
                       _receiveInfoRequestSettings = _disposables.AddNew(new PipeWrapper<ReceiveMemoryPipe<IPCValueWrapper<InfoSettingsRequest >>>(ctx, () => { return new ReceiveMemoryPipe<IPCValueWrapper<InfoSettingsRequest >>( "InfoRequestSettings" + id , 1048576 , false ); }));
                       _receiveAskPermissions = _disposables.AddNew(new PipeWrapper<ReceiveMemoryPipe<IPCValueWrapper<Boolean >>>(ctx, () => { return new ReceiveMemoryPipe<IPCValueWrapper<Boolean >>( "AskPermissions" + id , 1024 , false ); }));
           
                   ObserveAskChanges = _receiveAskChanges.ObservePipe.Select( i => i.ObserveValue, e => LoggerEx.Log( e ) ).Switch();
                              ObserveInfoRequestSettings = _receiveInfoRequestSettings.ObservePipe.Select( i => i.ObserveValue, e => LoggerEx.Log( e ) ).Switch();
                              ObserveAskPermissions = _receiveAskPermissions.ObservePipe.Select( i => i.ObserveValue, e => LoggerEx.Log( e ) ).Switch();
                      ObserveReady = 
           	 Observable.CombineLatest(
           	 	_receiveAskChanges.ObserveReady,
	_receiveInfoRequestSettings.ObserveReady,
	_receiveAskPermissions.ObserveReady,
		_sendCollectionInoChanged.ObserveReady,
	_sendInfoLocationPermissions.ObserveReady,
	_sendIsUiPassword.ObserveReady,
	_sendInfoPing.ObserveReady,
	_sendInfoIsOnline.ObserveReady
           	 ).Select( _ => true );
           	}
                    public void SendCollectionInoChanged(ChannelStateInf[] value1)
               	{
               		
               		_sendCollectionInoChangedDisposable.Disposable = null;
               _sendCollectionInoChangedDisposable.Disposable = _sendCollectionInoChanged.ObservePipe.Take( 1 ).FinallySafe( ()=> _sendCollectionInoChangedDisposable.Disposable = null
   , e => LoggerEx.Log( e ) )
		.Subscribe( it => it.Send( new IPCValueWrapper<ChannelStateInf[] >(value1) ), e => LoggerEx.Log( e ) );
               }  
                          public void SendInfoLocationPermissions(UInt32 value1)
               	{
               		
               		_sendInfoLocationPermissionsDisposable.Disposable = null;
               _sendInfoLocationPermissionsDisposable.Disposable = _sendInfoLocationPermissions.ObservePipe.Take( 1 ).FinallySafe( ()=> _sendInfoLocationPermissionsDisposable.Disposable = null
   , e => LoggerEx.Log( e ) )
		.Subscribe( it => it.Send( new IPCValueWrapper<UInt32 >(value1) ), e => LoggerEx.Log( e ) );
               }  
                          public void SendIsUiPassword(Boolean value1)
               	{
               		
               		_sendIsUiPasswordDisposable.Disposable = null;
               _sendIsUiPasswordDisposable.Disposable = _sendIsUiPassword.ObservePipe.Take( 1 ).FinallySafe( ()=> _sendIsUiPasswordDisposable.Disposable = null
   , e => LoggerEx.Log( e ) )
		.Subscribe( it => it.Send( new IPCValueWrapper<Boolean >(value1) ), e => LoggerEx.Log( e ) );
               }  
                          public void SendInfoPing(Boolean value1)
               	{
               		
               		_sendInfoPingDisposable.Disposable = null;
               _sendInfoPingDisposable.Disposable = _sendInfoPing.ObservePipe.Take( 1 ).FinallySafe( ()=> _sendInfoPingDisposable.Disposable = null
   , e => LoggerEx.Log( e ) )
		.Subscribe( it => it.Send( new IPCValueWrapper<Boolean >(value1) ), e => LoggerEx.Log( e ) );
               }  
                          public void SendInfoIsOnline(Boolean value1)
               	{
               		
               		_sendInfoIsOnlineDisposable.Disposable = null;
               _sendInfoIsOnlineDisposable.Disposable = _sendInfoIsOnline.ObservePipe.Take( 1 ).FinallySafe( ()=> _sendInfoIsOnlineDisposable.Disposable = null
   , e => LoggerEx.Log( e ) )
		.Subscribe( it => it.Send( new IPCValueWrapper<Boolean >(value1) ), e => LoggerEx.Log( e ) );
               }  
                         	protected override void Dispose(bool disposing)
	{
		if (!disposing) return;
		
		_disposables.Dispose( e => LoggerEx.Log( e ) );
	}
}
}
