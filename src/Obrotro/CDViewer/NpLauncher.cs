using System;
using System.Diagnostics;
using System.Runtime.Serialization;
using System.Threading;
using Obrotro.CDViewer.Native;
using Obrotro.Diagnostics.Tracing;

namespace Obrotro.CDViewer
{
    // This class is responsible for launching DV sessions.
    // It maintains one and only one instance (per session)
    // of the DV "server" and routes DV launch requests to it.
    internal static class NpLauncher
    {
        private static Mutex                mutex;         // global mutex: covers session launch and server start/stop
        private static EventWaitHandle      creationEvent; // session-wide create event
        private static EventWaitHandle      stopEvent;     // session-wide stop event

        // Create the session-wide mutex
        static NpLauncher()
        {
            using var _ = TraceModule.TraceEntryExit();
            var sessionId = Process.GetCurrentProcess().SessionId;
            // The session id in the name gives one mutex per logon session, so launches in other
            // logon sessions never wait on it.
            var mutexName = $"obrotro.cdviewer.{sessionId}.mutex";
            try
            {
                mutex = new Mutex(false, mutexName);
                TraceModule.TraceInformation($"Created instance of global mutex: [name: {mutexName}]");
            }
            catch (Exception ex)
            {
                TraceModule.TraceError($"Failed to create instance of global mutex: [name: {mutexName}, ex: {ex}]");
            }
        }

        // Launch DV
        public static void Launch(CmdLineParams parameters)
        {
            using var _ = TraceModule.TraceEntryExit();
            if (mutex == null)
            {
                TraceModule.TraceError("Failed to create instance of global mutex. Unable to launch session");
                return;
            }

            var haveMutex    = false;
            var startedServer = false;
            try
            {
                // Serializes server start-up with TryStopServer, so a stop decision cannot run
                // while this process is creating the server or handing it its first session.
                haveMutex = mutex.WaitOne(TimeSpan.FromMinutes(1));
                TraceModule.TraceInformation($"{(haveMutex ? "Acquired mutex" : "Failed to acquire mutex")}");
                // The exception is caught below, and startedServer stays false, so this process
                // still takes the client path and sends its parameters over the pipe.
                if (!haveMutex) throw new Exception("Failed to acquire global mutex in a timely manner");

                startedServer = StartServer();
                if( startedServer )
                {
                    SessionLauncher.LaunchAsync( parameters );
                }
            }
            catch (Exception ex)
            {
                TraceModule.TraceError($"Exception: {ex}");
            }
            finally
            {
                if( haveMutex )
                {
                    mutex.ReleaseMutex();
                    TraceModule.TraceInformation("Released mutex");
                }
            }

            try
            {
                // Only the process that became the server waits here; it stays alive until
                // TryStopServer sees zero sessions and sets stopEvent.
                if( startedServer )
                {
                    stopEvent?.WaitOne();  // We know stopEvent should not be null, but re-check just in case
                }
                else
                {
                    CmdLineParams.TryReadMemMappedIcaFile(parameters);
                    // Connect waits at most 5 seconds; a timeout or pipe error is only traced by
                    // the catch below, and no session is launched.
                    StartClient(parameters);
                }
            }
            catch (Exception ex)
            {
                TraceModule.TraceError($"Exception: {ex}");
            }
            finally
            {
                mutex?.Dispose();
                mutex = null;
                stopEvent?.Dispose();
                stopEvent = null;
                TraceModule.TraceInformation("Disposed mutex");
            }
        }

        // Start "server" if it's not started yet
        private static bool StartServer()
        {
            using var _ = TraceModule.TraceEntryExit();
            try
            {
                var sessionId   = Process.GetCurrentProcess().SessionId;
                // The named event exists while any handle to it is open, so keeping creationEvent
                // open marks this process as the server until TryStopServer disposes it.
                var creationEventName = $@"obrotro.cdviewer.{sessionId}.event";

                // Attempt to create the session create-event.
                // If created successfully, we are the first instance in this session:
                // we become "the server"
                creationEvent = new EventWaitHandle(true, EventResetMode.ManualReset, creationEventName, out bool createdEvent);
                // Mono keeps named events per process: there, a server already answering on the
                // pipe belongs to another process, and this one must be its client.
                createdEvent &= !(Type.GetType("Mono.Runtime") != null && PipeClient.ServerAnswers());
                TraceModule.TraceInformation($"{(createdEvent ? "Becoming a server" : "Will not attempt to become a server")}");
                if (!createdEvent)
                {
                    // failed to create event
                    // another "server" in this session already exists
                    creationEvent.Dispose();
                    creationEvent = null;
                    return false;
                }

                // this session does not have a "server", create it
                stopEvent = new EventWaitHandle(false, EventResetMode.ManualReset);
                var server = PipeServer.Instance();
                // The handler is attached before Start, so messages arriving right after the
                // worker thread starts are not skipped.
                server.MessageHandler += HandleLaunchRequest;
                server.Start();
            }
            catch (Exception ex)
            {
                TraceModule.TraceInformation($"Failed to become a server: {ex}");
                creationEvent?.Dispose();
                creationEvent = null;
                // Launch catches this; startedServer stays false there, so the parameters go to
                // the pipe instead.
                throw;
            }
            return true;
        }

        // Try to stop "server" 
        internal static void TryStopServer(int sessionCount)
        {
            using var _ = TraceModule.TraceEntryExit();
            var haveMutex = false;
            try
            {
                haveMutex = mutex.WaitOne();
                TraceModule.TraceInformation($"{(haveMutex ? "Acquired mutex" : "Failed to acquire mutex")}");

                // stop server if there are no more active sessions in this session
                if ( sessionCount == 0 ) 
                { 
                    TraceModule.TraceInformation("Stopping server");
                    var server = PipeServer.Instance();
                    server.Stop();
                    NativeMethods.CtxAoLogStop(); // notify DVCPM that this process no longer needs access to eventlog
                    // Closing the last handle removes the named event, so a later launch in this
                    // session becomes a new server instead of sending to a pipe nobody reads.
                    creationEvent?.Dispose();
                    creationEvent = null;
                }
                else
                {
                    TraceModule.TraceInformation($"Will not stop server:  {sessionCount} session(s) left");
                }
            }
            catch (Exception ex)
            {
                TraceModule.TraceError($"Exception: {ex}");
            }
            finally
            {
                if (haveMutex)
                {
                    mutex.ReleaseMutex();
                    TraceModule.TraceInformation("Released mutex");
                }

                if( sessionCount == 0)
                {
                    // Set only after ReleaseMutex because the woken Launch disposes and nulls the
                    // mutex. This also runs when the mutex was not acquired or stopping threw.
                    stopEvent?.Set();
                }
            }
        }

        // Start DV client 
        private static void StartClient(CmdLineParams parameters)
        {
            using var _ = TraceModule.TraceEntryExit();
            using (var client = new PipeClient())
            {
                client.Start();

                using (var ms = new System.IO.MemoryStream())
                {
                    // write message to the pipe
                    var serializer = new DataContractSerializer(typeof(CmdLineParams));
                    serializer.WriteObject(ms, parameters);
                    // GetBuffer returns the whole internal buffer, which can be longer than the
                    // data, so the length comes from ms.Length.
                    client.Send(ms.GetBuffer(), (int)ms.Length);
                }
            }
        }

        // Command message handler
        private static void HandleLaunchRequest(byte[] data, int dataLen)
        {
            using var _ = TraceModule.TraceEntryExit();

            var serializer = new DataContractSerializer(typeof(CmdLineParams));
            using (var ms = new System.IO.MemoryStream(data, 0, dataLen))
            {
                // Runs on the pipe server thread, once per received message; only the first
                // dataLen bytes of data are read.
                var command = (CmdLineParams)serializer.ReadObject(ms);
                SessionLauncher.LaunchAsync(command);
            }
        }
    }
}
