/*
 * Serves the per-session named pipe on a dedicated thread, one client at a time: it reads a 4-byte
 * length, then that many bytes, hands the message to MessageHandler and disconnects before waiting
 * for the next client. Instance returns one shared object, created on first use. Start launches
 * the loop thread and returns only after the loop has set _running. Stop clears _running, wakes
 * the blocked loop with an empty message sent through a PipeClient, joins the thread and disposes
 * the stream. The _running flag is the state shared between the caller's thread and the loop
 * thread.
 */
using System;
using System.Diagnostics;
using System.IO.Pipes;
using System.Threading;
using Obrotro.Diagnostics.Tracing;

namespace Obrotro.CDViewer
{
    internal class PipeServer : IDisposable
    {
        //Icas can be large, so allow pipe to carry up to 100k string.
        //In addition: the message should not be larger than MaxMessageSize.
        private const int ICA_CONTENT_LENGTH = 100 * 1024;
        /// <summary>
        /// This comes to 204,800 bytes, and the check below accepts sizes from 1 to 204,799.
        /// </summary>
        private const int MaxMessageSize = 2 * ICA_CONTENT_LENGTH;

        public delegate void MessageHandlerDelegate(byte[] data, int dataLen);
        /// <summary>
        /// The handler runs on the server thread and gets the buffer and its exact length.
        /// </summary>
        public MessageHandlerDelegate MessageHandler;

        private static PipeServer _instance; //singleton

        private readonly string _pipeName;
        private NamedPipeServerStream _serverStream;
        private Thread _thread;
        private bool _running;
        private bool disposedValue;

        //constructor
        public PipeServer()
        {
            using var _ = TraceModule.TraceEntryExit();
            var sessionId = Process.GetCurrentProcess().SessionId;  
            _pipeName = $"DesktopViewer-{sessionId}";
            // A single stream object is reused for every connection through Disconnect, so clients
            // are served one after another.
            _serverStream = new NamedPipeServerStream(_pipeName, PipeDirection.InOut);
            _running = false;
        }

        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    Stop();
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

        //singleton instance method
        public static PipeServer Instance()
        {
            _instance ??= new PipeServer();
            return _instance;
        }

        private void PipeServerRun()
        {
            using var _ = TraceModule.TraceEntryExit();
            _running = true;
            while (_running)
            {
                try
                {
                    // This blocks until a client connects, which is why Stop has to connect in
                    // order to end the loop.
                    _serverStream.WaitForConnection();

                    //extract message size
                    byte[] size = new byte[4];
                    // Any short header is rejected, including 0 bytes from a client that closes at
                    // once.
                    int res = _serverStream.Read(size, 0, size.Length);
                    if (res != size.Length)
                    {
                        TraceModule.AoTraceCriticalInfo($"Launcher: PipeServer: PipeServerRun: invalid size received: {res}");
                        goto Done;
                    }

                    //check message size - can't launch more than 1 connection at a time anyway
                    var msgSize = BitConverter.ToInt32(size, 0);
                    // The empty message from Stop has size 0 and ends here without calling the
                    // handler.
                    if(msgSize <= 0 || msgSize >= MaxMessageSize)
                    {
                        TraceModule.AoTraceCriticalInfo($"Launcher: PipeServer: PipeServerRun: invalid size received: {msgSize}");
                        goto Done;
                    }

                    var msg = new byte[msgSize];

                    //read the message
                    var bytesRead = 0;
                    // A pipe read can return only part of the data, so reads are added up until
                    // msgSize bytes have arrived. A result of 0 means the client closed early.
                    do
                    {
                        res = _serverStream.Read(msg, bytesRead, msg.Length - bytesRead);
                        if (res <= 0)
                        {
                            TraceModule.AoTraceCriticalInfo($"Launcher: PipeServer: PipeServerRun: failed to read data, res: {res}");
                            goto Done; //exit the inner loop
                        }

                        bytesRead += res;
                    } while (bytesRead != msgSize);

                    //handle the command
                    MessageHandler?.Invoke(msg, msgSize);

                    // Every path meets here, so the stream is free again for the next
                    // WaitForConnection.
                    Done:
                    _serverStream.Disconnect();
                }
                catch (System.IO.IOException ex)
                {
                    // Only IOException is caught, so the loop goes on afterwards, while any other
                    // exception, including one from the handler, ends the thread.
                    TraceModule.AoTraceCriticalInfo("Launcher: PipeServer: PipeServerRun: exception reading from pipe: " + ex.Message);
                }
            }
        }

        public void Start()
        {
            using var _ = TraceModule.TraceEntryExit();
            // Calling Start again while the thread exists does nothing.
            if (_thread == null)
            {
                _thread = new Thread(PipeServerRun);
                _thread.Start();

                // This polls every 10 ms until the loop thread has set _running.
                while (!_running)
                {
                    Thread.Sleep(10);
                }
            }
        }

        public void Stop()
        {
            using var _ = TraceModule.TraceEntryExit();
            if (_thread != null)
            {
                // The flag is cleared before the loop is woken, so it is false by the time the
                // loop checks it again.
                _running = false;

                using var pipeClient = new PipeClient();
                pipeClient.Start();

                byte[] empty = new byte[0];
                // The 0-byte header fails the size check, the loop disconnects, sees _running
                // false and exits, and then Join returns.
                pipeClient.Send(empty, 0);  //write something to unblock server.

                _thread.Join();
                _thread = null;
            }

            if (_serverStream != null)
            {
                if (_serverStream.IsConnected)
                {
                    //Unblock server if it's blocked in WaitForConnection
                    _serverStream.Disconnect();
                }

                //Clean up
                _serverStream.Dispose();
                // Setting the stream to null makes a later Stop skip this block.
                _serverStream = null;
            }
        }
    }

}
