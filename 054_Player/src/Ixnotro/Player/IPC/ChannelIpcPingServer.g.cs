using Ixnotro.Player.IPC;
using Loggers;
using System;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using UtilsCommon;
using UtilsDisposables;
using UtilsIPC;

namespace Ixnotro.Player.IPC
{
	public class ChannelIpcPingServer : DisposableBase
	{
		private readonly IScheduler _ctx;
		private readonly SerialTrack _sendPPServerPingDisposable;
		private readonly PipeWrapper<SendMemoryPipe<IPCValueWrapper<String>>> _sendPPServerPing;
		private readonly PipeWrapper<ReceiveMemoryPipe<IPCValueWrapper<Boolean>>> _receivePPPing;
		private CompositeTrack _disposables = new CompositeTrack();
		private String _id;

		public IObservable<IPCValueWrapper<Boolean>> ObservePPPing { get; }

		public IObservable<Boolean> ObserveReady { get; }

		public ChannelIpcPingServer(IScheduler ctx, String id = "")
		{
			_id = id;
			_ctx = ctx;
			_sendPPServerPingDisposable = _disposables.AddNew(new SerialTrack());
			_sendPPServerPing = _disposables.AddNew(new PipeWrapper<SendMemoryPipe<IPCValueWrapper<String>>>(ctx, () => { return new SendMemoryPipe<IPCValueWrapper<String>>("PPServerPing" + id, 1048576 * 1, false); }));
			_receivePPPing = _disposables.AddNew(new PipeWrapper<ReceiveMemoryPipe<IPCValueWrapper<Boolean>>>(ctx, () => { return new ReceiveMemoryPipe<IPCValueWrapper<Boolean>>("PPPing" + id, 1024 * 1, false, true); }));
			ObservePPPing = _receivePPPing.ObservePipe.Select(i => i.ObserveValue, e => e.Log()).Switch();	// Pipe Observe value
			ObserveReady = Observable.CombineLatest(_receivePPPing.ObserveReady, _sendPPServerPing.ObserveReady).Select(_ => true);	// Combine all ready signals to actually ready signal
		}

		public void SendPPServerPing(String value1)
		{
			_sendPPServerPingDisposable.Disposable = null;
			// Send to pipe protection against second calling before first completion
			_sendPPServerPingDisposable.Disposable =
				_sendPPServerPing.ObservePipe.Take(1).FinallySafe(() => _sendPPServerPingDisposable.Disposable = null, e => e.Log()).
				Subscribe(it => it.Send(new IPCValueWrapper<String>(value1)), e => e.Log());	// Send to pipe
		}

		protected override void Dispose(Boolean disposing)
		{
			if (!disposing) return;
			_disposables.Dispose(ex => ex.Log());
		}
	}
}
