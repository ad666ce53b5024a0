/*
 * Wraps two named shared-memory pipes for one ping channel. It sends Boolean pings on "PPPing"
 * plus the id and receives String pings on "PPServerPing" plus the id. Both pipe wrappers run on
 * the given scheduler and sit in one composite track, so disposing the client disposes them
 * together.
 */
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
	public class ChannelIpcPingClient : DisposableBase
	{
		private readonly IScheduler _ctx;
		private readonly SerialTrack _sendPPPingDisposable;
		private readonly PipeWrapper<SendMemoryPipe<IPCValueWrapper<Boolean>>> _sendPPPing;
		private readonly PipeWrapper<ReceiveMemoryPipe<IPCValueWrapper<String>>> _receivePPServerPing;
		private CompositeTrack _disposables = new CompositeTrack();
		private String _id;

		public IObservable<IPCValueWrapper<String>> ObservePPServerPing { get; }

		public IObservable<Boolean> ObserveReady { get; }

		public ChannelIpcPingClient(IScheduler ctx, String id = "")
		{
			_id = id;
			_ctx = ctx;
			_sendPPPingDisposable = _disposables.AddNew(new SerialTrack());
			// The outgoing pipe gets 1024 bytes and the incoming one gets 1048576 (1 MB), which
			// match the names and sizes ChannelIpcPingServer uses on its side.
			_sendPPPing = _disposables.AddNew(new PipeWrapper<SendMemoryPipe<IPCValueWrapper<Boolean>>>(ctx, () => { return new SendMemoryPipe<IPCValueWrapper<Boolean>>("PPPing" + id, 1024 * 1, true); }));
			_receivePPServerPing = _disposables.AddNew(new PipeWrapper<ReceiveMemoryPipe<IPCValueWrapper<String>>>(ctx, () => { return new ReceiveMemoryPipe<IPCValueWrapper<String>>("PPServerPing" + id, 1048576 * 1, true, true); }));
			// Switch follows only the most recently produced pipe, so values from a replaced pipe
			// stop flowing.
			ObservePPServerPing = _receivePPServerPing.ObservePipe.Select(i => i.ObserveValue, e => e.Log()).Switch();	// Pipe Observe value
			// CombineLatest waits until both pipes have signalled at least once, and the
			// projection then maps every later signal to true, so this never emits false.
			ObserveReady = Observable.CombineLatest(_receivePPServerPing.ObserveReady, _sendPPPing.ObserveReady).Select(_ => true);	// Combine all ready signals to actually ready signal
		}

		public void SendPPPing(Boolean value1)
		{
			_sendPPPingDisposable.Disposable = null;
			// Send to pipe protection against second calling before first completion
			_sendPPPingDisposable.Disposable =
				_sendPPPing.ObservePipe.Take(1).FinallySafe(() => _sendPPPingDisposable.Disposable = null, e => e.Log()).
				Subscribe(it => it.Send(new IPCValueWrapper<Boolean>(value1)), e => e.Log());	// Send to pipe
		}

		protected override void Dispose(Boolean disposing)
		{
			if (!disposing) return;
			_disposables.Dispose(ex => ex.Log());
		}
	}
}
