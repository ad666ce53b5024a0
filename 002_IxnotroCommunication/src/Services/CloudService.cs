/*
 * Base for services that poll the cloud on demand. Each Check call pushes a pulse, and Run turns
 * pulses into a blocking HTTP send on a private event loop, then parses the response back on the
 * caller's scheduler. The _sending flag, read and written on the sync scheduler, drops pulses that
 * arrive while a request is in flight. Subclasses supply the outgoing message and the response
 * parser.
 */
using System;
using System.Net.Http;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using Ixnotro.Communication.Messages;
using Ixnotro.Communication.Models;
using Loggers;
using UtilsCommon;
using UtilsDisposables;

namespace Ixnotro.Communication.Services
{
    public abstract class CloudService<T>: IDisposable
    {
        private readonly HttpClient _http;

        private readonly Subject<Unit> _pulse = new Subject<Unit>();
        private readonly CompositeTrack _disposables = new CompositeTrack();

        private bool _sending;
        /// <summary>
        /// Dedicated event loop owned by _disposables, so Dispose also stops it.
        /// </summary>
        private IScheduler _sendCtx;

        protected CloudService(HttpClient http, HttpModel httpModel)
        {
            _http = http;
            HttpModel = httpModel;
            _sendCtx = _disposables.AddNew(new EventLoopSchedulerExt());
        }


        /// <summary>
        /// onErr is emitted when ParseResponse throws. When GetMessage or the send throws, the
        /// error delegate logs the exception and clears _sending on sync, so a later Check can send
        /// again.
        /// </summary>
        public IObservable<T> Run(IScheduler sync, T onErr = default(T))
        {
            // Because the filter runs on sync, a Check made during a send is dropped, not queued.
            return

                _pulse
                    .ObserveOnSafe(sync)
                    .Where(_ => !_sending)
                    .Do(_ => _sending = true)
                    .ObserveOnSafe(_sendCtx)
                    .Select(_ =>
                    {
                        // Runs on _sendCtx, so the blocking SendSync does not hold the sync
                        // scheduler.
                        var msg = GetMessage();
                        var address = msg.BaseAddress + msg.ApiAddress;

                        _sending = true;
                        LoggerEx.Log("  SENDING     " + address);
                        return msg.SendSync(_http, true);
                    }, e =>
                    {
                        Logger.Log(e);
                        sync.Schedule(() => _sending = false);
                    })
                    .ObserveOnSafe(sync)
                    .Do(it => _sending = false)
                    .Select(rm =>
                    {
                        try
                        {
                            return ParseResponse(rm);
                        }
                        catch (Exception e)
                        {
                            LoggerEx.Log(e);
                            return onErr;
                        }
                    });
        }

        protected abstract T ParseResponse(ResponseModel model);

        protected abstract Message GetMessage();

        public void Check()
        {
            _pulse.OnNext(Unit.Default);
        }

        protected HttpModel HttpModel { get; }

        public void Dispose()
        {
            _disposables.Dispose();
        }
    }
}
