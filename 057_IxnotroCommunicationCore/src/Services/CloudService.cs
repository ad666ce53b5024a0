/*
 * Base for services that fetch one value from a cloud endpoint on demand. Check pushes a pulse,
 * and each stream returned by Run turns pulses into a send of the message from GetMessage and
 * emits the value from ParseResponse. The _sending flag is set and cleared on the sync scheduler,
 * so pulses that arrive while it is set are dropped. The send itself runs on a private event loop
 * scheduler that Dispose tears down. All Run subscriptions share _pulse and _sending.
 */
using System;
using System.Net.Http;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading;
using Ixnotro.Communication.Core.Messages;
using Ixnotro.Communication.Core.Models;
using Loggers;
using UtilsDisposables;
using UtilsCommon;

namespace Ixnotro.Communication.Core.Services
{
	public abstract class CloudService<T> : IDisposable
	{
		private readonly HttpClient _http;
		private readonly CompositeTrack _disposables = new CompositeTrack();
		private readonly Subject<Unit> _pulse = new Subject<Unit>();
		private bool _sending;
		private IScheduler _sendCtx;

		protected abstract T ParseResponse(ResponseModel model);
		protected abstract Message GetMessage();

		protected HttpModel HttpModel { get; }

		protected CloudService(HttpClient http, HttpModel httpModel)
		{
			_http = http;
			HttpModel = httpModel;
			_sendCtx = _disposables.AddNew(new EventLoopScheduler());
		}

		public IObservable<T> Run(IScheduler sync, T onErr = default(T))
		{
			var subjRet = new Subject<T>();
			var d = new CompositeTrack();
			var cts = new CancellationTokenSource();
			var tok = cts.Token;
			d.Add(() =>
			{
				cts.Cancel();
				cts.Dispose();
			});

			// The flag is tested and set on sync before the hop to _sendCtx, so a second pulse
			// seen on sync is filtered out. The flag is cleared back on sync after the send step
			// emits.
			_pulse.ObserveOnSafe(sync)
				.Where(_ => !_sending)
				.Do(_ => { _sending = true; })
				.ObserveOnSafe(_sendCtx)
				.Select(async _ =>
				{
					var message = GetMessage();
					var uri = message.BaseAddress + message.ApiAddress;
					_sending = true;

					("  SENDING     " + uri).LogDebug1();
					var model = await message.SendAsync(_http, tok);
					// A ParseResponse exception is logged and onErr is emitted in its place, so a
					// parse failure still produces a value.
					try
					{
						subjRet.OnNext(ParseResponse(model));
					}
					catch (Exception e)
					{
						e.Log();
						subjRet.OnNext(onErr);
					}

					return _;
				}, e => { Logger.Log(e); })
				.ObserveOnSafe(sync)
				.Do(it => { _sending = false; })
				.Subscribe(c => { }, e => { e.Log(); }, d);

			// Finally runs d.Dispose when the stream ends or the caller unsubscribes. That cancels
			// the send token and drops the pulse subscription.
			return subjRet.Finally(d.Dispose);
		}

		public void Check() => _pulse.OnNext(Unit.Default);

		public void Dispose() => _disposables.Dispose();
	}
}
