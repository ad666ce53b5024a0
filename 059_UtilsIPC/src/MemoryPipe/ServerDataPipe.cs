/*
 * Server side of the data pipe. Each factory prepares the name once and creates a single-instance,
 * message-mode named pipe server with the chosen direction. CheckConnection blocks the calling
 * thread until a client connects. After a client leaves, it resets the pipe so the next client can
 * attach.
 */
using System;
using System.IO.Pipes;
using System.Security.AccessControl;
using System.Security.Principal;
using UtilsDisposables;

namespace UtilsIPC.MemoryPipe
{
    public class ServerDataPipe : BaseDataPipe
    {
        private readonly NamedPipeServerStream _pipe;

        protected override PipeStream Pipe => _pipe;

        /// <summary>
        /// Only the factories construct this class; the base track owns the stream and closes it on
        /// Dispose.
        /// </summary>
        protected ServerDataPipe(NamedPipeServerStream pipe, string name, int sendBuffer, int receiveBuffer)
            : base(name, sendBuffer, receiveBuffer) =>
            _pipe = _disposables.AddNew(pipe);

        public static IDataSend GetSend(string name, int buffer)
        {
            name = PrepareName(name);
            return new ServerDataPipe(CreateServerStream(name, PipeDirection.Out, buffer, buffer), name, buffer, buffer);
        }

        public static IDataSendReceive GetSendReceive(string name, int sendBuffer, int recieveBuffer)
        {
            name = PrepareName(name);
            return new ServerDataPipe(CreateServerStream(name, PipeDirection.InOut, sendBuffer, recieveBuffer), name,
                sendBuffer, recieveBuffer);
        }

        public static IDataReceive GetReceive(string name, int buffer )
        {
            name = PrepareName( name );
            return new ServerDataPipe( CreateServerStream( name, PipeDirection.In, buffer, buffer ), name, buffer, buffer );
        }

        protected static NamedPipeServerStream CreateServerStream(string name, PipeDirection direction, int outBuffer,
            int inBuffer)
        {
            var sec = new PipeSecurity();
            // The access rule grants read and write to the world SID, so any account can open the
            // pipe.
            var sid = new SecurityIdentifier(WellKnownSidType.WorldSid, null);
            var rule = new PipeAccessRule(sid, PipeAccessRights.ReadWrite, AccessControlType.Allow);
            sec.AddAccessRule(rule);

            // maxNumberOfServerInstances is 1, so only one server of this name can exist at a
            // time.
            return new NamedPipeServerStream(name, direction, 1, PipeTransmissionMode.Message, PipeOptions.None,
                outBuffer, inBuffer, sec);
        }

        protected override void CheckConnection()
        {
            if (!_pipe.IsConnected)
            {
                // Disconnect clears a connection the client has dropped, because WaitForConnection
                // cannot be called on it otherwise. On a pipe that was never connected it throws
                // InvalidOperationException, which is ignored.
                try { _pipe.Disconnect(); } catch (InvalidOperationException) { }
                _pipe.WaitForConnection();
            }
        }
    }
}
