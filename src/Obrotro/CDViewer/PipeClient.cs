/*
 * Connects to the per-session named pipe on the local machine and sends it length-prefixed
 * messages. A caller constructs it, calls Start to connect, then Send, and disposal closes the
 * connection. ServerAnswers is a one-off check of whether a server is listening on that pipe.
 */
using System;
using System.Diagnostics;
using System.IO.Pipes;
using Obrotro.Diagnostics.Tracing;

namespace Obrotro.CDViewer
{
    internal class PipeClient : IDisposable
    {
        private NamedPipeClientStream _clientStream;
        private bool disposedValue;

        // Constructors
        public PipeClient()
        {
            var sessionId   = Process.GetCurrentProcess().SessionId;
            var pipeName    = $"DesktopViewer-{sessionId}";
            // The name must match the one PipeServer listens on, since both build it from the same
            // session id.
            _clientStream   = new NamedPipeClientStream(".", pipeName, PipeDirection.InOut);
        }

        protected virtual void Dispose(bool disposing)
        {
            // This guard makes a second Dispose do nothing.
            if (!disposedValue)
            {
                if (disposing)
                {
                    Stop();
                    _clientStream?.Dispose();
                    _clientStream = null;
                }

                disposedValue = true;
            }
        }

        public void Dispose()
        {
            // Do not change this code. Put cleanup code in 'Dispose(bool disposing)' method
            Dispose(disposing: true);
            GC.SuppressFinalize(this);
        }

        // Send message to session
        public bool Send(byte[] data, int dataLen)
        {
            try
            {
                // An int always gives 4 bytes in machine byte order; dataLen 300 becomes 2C 01 00
                // 00 on a little-endian machine, which PipeServer reads back as its size header.
                byte[] size = BitConverter.GetBytes(dataLen);

                _clientStream.Write( size, 0, size.Length );
                // Only the first dataLen bytes go out, so the buffer may be longer than the
                // message.
                _clientStream.Write( data, 0, dataLen );
                _clientStream.Flush();
                return true;
            } catch (System.IO.IOException ex) {
                TraceModule.AoTraceCriticalInfo($"Exception writing to pipe: {ex}");
                return false;
            }
        }

        // Connect to session
        public void Start()
        {
            // Connect throws a TimeoutException if no server accepts within 5000 ms.
            _clientStream?.Connect(5000);//wait up to 5s
        }

        // True when a server accepts a connection within 100 ms; the connection is closed at once
        public static bool ServerAnswers()
        {
            try
            {
                using var client = new PipeClient();
                // The using closes the connection at once. The server then reads fewer than 4
                // header bytes, logs an invalid size and disconnects.
                client._clientStream.Connect(100);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        // Disconnect from session
        public void Stop()
        {
            if (_clientStream != null && _clientStream.IsConnected)
            {
                _clientStream.Close();
            }
        }
    }
}
