/*
 * Checks PipeServer and PipeClient over the named pipe DesktopViewer-<session id>. Each message is
 * a four-byte length followed by that many bytes, and the handler receives the buffer and the
 * length. The sizes 0 and 204800 (2 * 100 * 1024) are expected to be dropped, while 204799 and 5
 * arrive. A message cut short by a hang-up is expected to be discarded, and the server keeps
 * accepting clients after it.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO.Pipes;
using System.Threading;
using Obrotro.CDViewer;
using Xunit;

namespace CDViewer.Tests
{
    public class PipeTests
    {
        [Fact]
        public void TheServerHandsOnFramedMessagesAndDropsRejectedSizes()
        {
            var received = new List<int>();
            using var server = new PipeServer();
            server.MessageHandler += (data, length) => { lock (received) received.Add(length); };
            server.Start();

            foreach (int size in new[] { 0, 2 * 100 * 1024, 2 * 100 * 1024 - 1, 5 })
            {
                using var client = new PipeClient();
                client.Start();
                // A rejected size may close the pipe while its payload is still being written.
                bool sent = client.Send(new byte[Math.Max(size, 1)], size);
                Assert.True(sent || size == 0 || size == 2 * 100 * 1024);
            }
            using (var shortClient = new NamedPipeClientStream(".", "DesktopViewer-" + Process.GetCurrentProcess().SessionId))
            {
                // Declares 10 bytes, sends 3 and hangs up: the partial message is discarded.
                shortClient.Connect(5000);
                shortClient.Write(BitConverter.GetBytes(10), 0, 4);
                shortClient.Write(new byte[3], 0, 3);
            }
            using (var last = new PipeClient())
            {
                last.Start();
                last.Send(new byte[] { 1 }, 1);
            }
            // Waits up to about five seconds for the three accepted messages. The handler locks
            // received, and the assert after Stop expects the messages in the order they were
            // sent.
            for (int i = 0; i < 100 && received.Count < 3; i++)
            {
                Thread.Sleep(50);
            }
            server.Stop();
            Assert.Equal(new[] { 2 * 100 * 1024 - 1, 5, 1 }, received);
        }
    }
}
