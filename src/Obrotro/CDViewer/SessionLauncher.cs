using System;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using Obrotro.DesktopViewer;
using Obrotro.Diagnostics.Tracing;

namespace Obrotro.CDViewer
{
    /// <summary>
    /// Opens one session window per launch. All windows of the process live on the thread that
    /// called LaunchSession, while NpLauncher's single-server logic runs beside it; when the last
    /// window closes the server stops and the UI thread's loop ends.
    /// </summary>
    internal static class SessionLauncher
    {
        private static Control uiThread;
        private static int sessionCount;

        public static void LaunchSession(CmdLineParams parameters)
        {
            using var _ = TraceModule.TraceEntryExit();
            uiThread = new Control();
            uiThread.CreateControl();
            var launcher = new Thread(() =>
            {
                // Returns at once on the client path, or once the server has stopped.
                NpLauncher.Launch(parameters);
                uiThread.BeginInvoke(Application.ExitThread);
            });
            launcher.IsBackground = true;
            launcher.Start();
            Application.Run();
            launcher.Join();
        }

        /// <summary>Called for this process's own launch and for each launch arriving over the pipe.</summary>
        public static void LaunchAsync(CmdLineParams parameters)
        {
            using var _ = TraceModule.TraceEntryExit();
            if (string.IsNullOrEmpty(parameters.IcaFileContent))
            {
                CmdLineParams.TryReadMemMappedIcaFile(parameters);
            }
            uiThread.BeginInvoke(() => OpenSession(parameters));
        }

        private static void OpenSession(CmdLineParams parameters)
        {
            using var _ = TraceModule.TraceEntryExit();
            string content = parameters.IcaFileContent;
            try
            {
                if (string.IsNullOrEmpty(content) && !string.IsNullOrEmpty(parameters.IcaFilePath))
                {
                    content = File.ReadAllText(parameters.IcaFilePath);
                }
            }
            catch (Exception ex)
            {
                TraceModule.TraceError("Unable to read launch file {0}: {1}", parameters.IcaFilePath, ex.Message);
            }

            if (string.IsNullOrEmpty(content))
            {
                TraceModule.TraceError("No launch content; no session opened.");
                NpLauncher.TryStopServer(sessionCount);
                return;
            }

            // The launch details that the window uses, under the keys it reads them by.
            var window = new MainWindow(content, new System.Collections.Generic.Dictionary<string, string>
            {
                [IcaParameterNames.CcmSessionId] = parameters.CcmSessionId,
                [IcaParameterNames.TransactionId] = parameters.TransactionId,
                [IcaParameterNames.GatewayUrl] = parameters.GatewayUrl,
            });
            sessionCount++;
            window.FormClosed += (sender, e) => NpLauncher.TryStopServer(--sessionCount);
            window.Show();
            TraceModule.TraceInformation("Session window opened: {0} ({1} session(s))", window.SessionName, sessionCount);
        }
    }
}
