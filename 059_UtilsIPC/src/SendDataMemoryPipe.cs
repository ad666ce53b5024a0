/*
 * Publishes single values of T to a named-pipe client. Each Send queues work on a private
 * event-loop scheduler: it creates a one-instance pipe server, waits for a client, writes the
 * value as one JSON line and reports the outcome on the returned observable. Sends therefore run
 * one after another on that scheduler, and the resources of each are grouped in a composite held
 * by a shared serial track.
 */
using System;
using System.IO;
using System.IO.Pipes;
using System.Reactive.Subjects;
using System.Security.AccessControl;
using System.Security.Principal;
using Loggers;
using UtilsCommon;
using UtilsDisposables;

namespace UtilsIPC
{
    public class SendDataMemoryPipe<T> : DisposableBase
    {
        #region SendDataMemoryPipe

        private EventLoopSchedulerExt _ctx;
        private readonly CompositeTrack _disposables = new CompositeTrack();
        private readonly int _buffer;
        private readonly SerialTrack _sendTrack;
        private readonly string _pipeName;
        private NamedPipeServerStream _pipeServer;

        public SendDataMemoryPipe(string name, long buffer)
            : base(null)
        {
            _sendTrack = _disposables.AddNew(new SerialTrack());
            // The pipe buffer sizes take an int, so the long argument is narrowed here.
            _buffer = (int)buffer;
            _ctx = _disposables.AddNew(new EventLoopSchedulerExt());
            _pipeName = @"Global\" + MemoryPipeUtils.GetPipeName(name);
        }

        public IObservable<bool> Send(T value)
        {
            var subjDone = new Subject<bool>();
            _sendTrack.Disposable = null;

            var disp = new CompositeTrack();
            _sendTrack.Disposable = disp;
            
            // Grants read and write to the World SID so that clients running under other accounts
            // can open the pipe.
            var ps = new PipeSecurity();
            var par = new PipeAccessRule(
                new SecurityIdentifier(WellKnownSidType.WorldSid, null),
                 PipeAccessRights.ReadWrite,
                AccessControlType.Allow
                );
            ps.AddAccessRule(par);

            _ctx.Invoke(() =>
            {
                try
                {
                    // Allows a single instance in message mode, with _buffer-byte input and output
                    // buffers; creating it while another instance of this name is open throws,
                    // which is reported as false.
                    var pipeServer = new NamedPipeServerStream(_pipeName, PipeDirection.InOut, 1, PipeTransmissionMode.Message, PipeOptions.Asynchronous, _buffer, _buffer, ps);
                    disp.AddNew(pipeServer);

                    using (disp)
                    {
                        try
                        {
                            // Blocks the scheduler thread until a client connects, so sends queued
                            // later wait behind this one.
                            pipeServer.WaitForConnection();
                        }
                        catch (Exception)
                        {
                            subjDone.OnNext(false);
                            return;
                        }


                        try
                        {
                            // Disposing the writer also closes the pipe, and AutoFlush pushes the
                            // line out before that.
                            using (var sw = new StreamWriter(pipeServer))
                            {
                                sw.AutoFlush = true;
                                sw.WriteLine(value.SerializeJson());
                            }
                            subjDone.OnNext(true);
                        }
                        catch (IOException)
                        {
                            subjDone.OnNext(false);
                        }
                    }

                }
                catch (Exception)
                {
                    subjDone.OnNext(false);
                }

            }, exception => exception.Log(_pipeName), disp);

            // subjDone is a plain subject and never completes, so only subscribers attached before
            // the scheduled work reports will see its result.
            return subjDone;
        }
        
        #endregion

        #region DisposableBase

        protected override void Dispose(bool disposing)
        {
            if (!disposing)
                return;

            _disposables.Dispose();
        }

        #endregion
    }
}
