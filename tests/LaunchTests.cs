/*
 * Runs whole launches through SessionLauncher. The first launch starts a server that opens one
 * MainWindow per launch, later processes hand their launches to that server, and the server is
 * expected to end once its last window closes. LaunchFile builds the minimal launch text that all
 * the test classes share. SharedContentFile writes launch content in the form a shared file handle
 * is read. Parallel test runs are switched off for the whole assembly; the tests read
 * Application.OpenForms and fixed registry keys, which concurrent tests would share.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Obrotro.CDViewer;
using Obrotro.DesktopViewer;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace CDViewer.Tests
{
    public class LaunchTests
    {
        /// <summary>
        /// Lists one application under [ApplicationServers] and gives its section a loopback
        /// address and the title that windows are found by.
        /// </summary>
        internal static string LaunchFile(string application, string title) =>
            $"[ApplicationServers]\r\n{application}=\r\n\r\n[{application}]\r\nAddress=127.0.0.1:1494\r\nTitle={title}\r\n";

        /// <summary>UTF-16 launch content ending in a null, as the launching program shares it.</summary>
        internal static string SharedContentFile(string content)
        {
            string path = Path.GetTempFileName();
            // Encoding.Unicode is UTF-16 little-endian, and GetBytes adds no byte order mark, so
            // the trailing null is written as two zero bytes.
            File.WriteAllBytes(path, Encoding.Unicode.GetBytes(content + "\0"));
            return path;
        }

        [Fact]
        public void ServerOpensAWindowPerLaunchAndEndsWithTheLast()
        {
            string first = Path.Combine(Path.GetTempPath(), "first-" + Guid.NewGuid() + ".ica");
            File.WriteAllText(first, LaunchFile("Desktop1", "First Desktop"));
            var parameters = CmdLineParams.Parse(new[] { first, "/transactionid:CLI-777" });
            // LaunchSession runs on the thread from Ui.Start and is expected to return only after
            // the last window closes, which the final Wait checks.
            var launcher = Ui.Start(() => SessionLauncher.LaunchSession(parameters));
            WaitFor(() => Titles().Contains("First Desktop"));
            Assert.Equal("CLI-777", Window("First Desktop").TransactionId);

            // A second process, given its key on standard input as a launching program does,
            // hands its launch to this server over the pipe.
            string shared = SharedContentFile(LaunchFile("Desktop2", "Stdin Desktop"));
            string args = Path.GetTempFileName();
            // This file becomes the second process's standard input. /icafilecontent:5 names file
            // descriptor 5, which the shell opens on the shared content.
            File.WriteAllBytes(args, Encoding.Unicode.GetBytes("/icafilecontent:5"));
            string exe = typeof(CmdLineParams).Assembly.Location;
            // sh opens descriptor 5 on the shared file and redirects stdin from the argument file,
            // then exec replaces the shell with mono, so the viewer inherits both.
            var second = Process.Start(new ProcessStartInfo("/bin/sh", $"-c 'exec mono \"{exe}\" 5<\"{shared}\" <\"{args}\"'") { UseShellExecute = false });
            // An exit code of 0 within 30 seconds, with the window then appearing in this process,
            // shows that the launch was handed over and the second process quit.
            Assert.True(second.WaitForExit(30000));
            Assert.Equal(0, second.ExitCode);
            WaitFor(() => Titles().Contains("Stdin Desktop"));

            // A relative path, given from another directory, is that directory's file.
            string elsewhere = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString())).FullName;
            File.WriteAllText(Path.Combine(elsewhere, "rel.ica"), LaunchFile("Desktop3", "Relative Desktop"));
            // The second viewer is run from another directory with a bare file name. The window
            // then appearing here shows the path was resolved against that process's working
            // directory before being handed over.
            var third = Process.Start(new ProcessStartInfo("mono", $"\"{exe}\" rel.ica") { UseShellExecute = false, WorkingDirectory = elsewhere });
            Assert.True(third.WaitForExit(30000));
            WaitFor(() => Titles().Contains("Relative Desktop"));

            foreach (MainWindow window in Application.OpenForms.OfType<MainWindow>().ToArray())
            {
                // Each Close is run through Invoke on the window's own UI thread, not on the test
                // thread.
                window.Invoke((Action)window.Close);
            }
            Assert.True(launcher.Wait(30000), "the server kept running after its last window closed");
        }

        private static MainWindow Window(string title) => Application.OpenForms.OfType<MainWindow>().Single(f => f.Text == title);

        private static string[] Titles() => Application.OpenForms.OfType<MainWindow>().Select(f => f.Text).ToArray();

        private static void WaitFor(Func<bool> condition)
        {
            // Polls up to 300 times, 100 ms apart (about 30 seconds). The final Assert
            // re-evaluates the condition, so a timeout fails the test.
            for (int i = 0; i < 300 && !condition(); i++)
            {
                Thread.Sleep(100);
            }
            Assert.True(condition());
        }
    }
}
