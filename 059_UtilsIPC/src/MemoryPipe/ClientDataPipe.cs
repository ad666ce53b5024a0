/*
 * Client side of the data pipe. It opens a named-pipe client stream on the local machine (server
 * ".") with asynchronous I/O and connects lazily on first use. The factories choose the direction
 * by role: Out for sending, In for receiving and InOut for request-reply.
 */
using System.IO.Pipes;
using UtilsDisposables;

namespace UtilsIPC.MemoryPipe
{
    public class ClientDataPipe : BaseDataPipe
    {
        private readonly NamedPipeClientStream _client;
        protected override PipeStream Pipe => _client;

        public ClientDataPipe(NamedPipeClientStream client, string name, int sendBuffer, int receiveBuffer) :
            base(name, sendBuffer, receiveBuffer)
        {
            // The base track takes ownership, so disposing this pipe closes the client stream.
            _client = _disposables.AddNew(client);
        }

        protected static NamedPipeClientStream CreateClientStream(string name, PipeDirection direction)
        {
            name = PrepareName(name);
            return new NamedPipeClientStream(".", name, direction, PipeOptions.Asynchronous);
        }

        public static IDataSend GetSend(string name, int buffer)
        {
            var preparedName = PrepareName(name);
            // The raw name goes to CreateClientStream, which prepares it itself. The prepared name
            // is only handed to the base class, for example for log messages.
            return new ClientDataPipe(CreateClientStream(name, PipeDirection.Out), preparedName, buffer, buffer);
        }

        public static IDataSendReceive GetSendReceive(string name, int sendBuffer, int recieveBuffer)
        {
            var preparedName = PrepareName(name);
            return new ClientDataPipe(CreateClientStream(name, PipeDirection.InOut), preparedName, sendBuffer, recieveBuffer);
        }

        public static IDataReceive GetReceive(string name, int buffer)
        {
            var preparedName = PrepareName(name);
            return new ClientDataPipe(CreateClientStream(name, PipeDirection.In), preparedName, buffer, buffer);
        }

        protected override void CheckConnection()
        {
            if (!_client.IsConnected)
                _client.Connect();
        }
    }
}
