/*
 * Entry point of the desktop viewer process: it installs crash handlers, initializes the client
 * service, optional crash reporting and logging, then turns the arguments into launch parameters
 * and hands them to SessionLauncher. The steps run in a fixed order. Exception handlers come first
 * so later start-up failures are caught, and the client service is initialized before anything
 * that queries its shared instance. Logging starts before the session launch and stops after it
 * returns. When the command line has no ICA source, the parameters may arrive on redirected
 * standard input instead.
 */
using System;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using Obrotro.CDViewer.Native;
using Obrotro.Diagnostics.Tracing;
using CtxUtils.CLI;
using LibGacsClientService.Net;
using SentryCrashReportingHelper;
using LibGacsClientService;
using System.Text;
using LibRender.Net;
using Obrotro.Utilities;
using Microsoft.Win32;

namespace Obrotro.CDViewer
{
    internal static class Program
    {
        /// <summary>
        /// Set only when both the feature flag and telemetry allow crash reporting; otherwise it
        /// stays null.
        /// </summary>
        private static SentryCrashReporting s_sentryCrashReporting;

        [STAThread]
        private static void Main(string[] args)
        {
            TraceModule.TraceInformation("DesktopViewer process has started.");
            // Registered before any other step so that exceptions during the rest of start-up
            // reach LogExceptionAndExit.
            RegisterUnhandledExceptionHandlers();

            // Runs before the feature flag and analytics lookups below, which read
            // GacsClientService.SharedService().
            GacsClientService.Init(null, "", true);


            // Defaults to enabled; GetFeatureFlag may overwrite it through the ref argument.
            bool isSentryEnabled = true;
            FeatureFlagHelper.GetFeatureFlag("isSentryForClientEnabled", ref isSentryEnabled);
            bool isClientTelemetryEnabled = AnalyticsSettingsHelper.IsAnalyticsEnabled(AnalyticsSettingsHelper.AnalyticsType.Telemetry, GacsClientService.SharedService());

            if (isSentryEnabled && isClientTelemetryEnabled)
            {
                string sentryDsn = "https://YOUR_SENTRY_PUBLIC_KEY@sentry.example/YOUR_SENTRY_PROJECT_ID";
                s_sentryCrashReporting = new SentryCrashReporting();
                s_sentryCrashReporting.InitCrashReporting(sentryDsn,"Default");
            }

            using (TraceModule.TraceEntryExit())
            {
                DpiAwarenessPolicy.EnablePerProcess();
                Application.EnableVisualStyles();
                Application.SetCompatibleTextRenderingDefault(false);
                try
                {
                    // Opened writable so the "Xen Desktop" subtree under it can be deleted. A
                    // missing key yields null and is skipped, and any error is swallowed so
                    // start-up continues.
                    using (RegistryKey key = Registry.CurrentUser.OpenSubKey(@"SOFTWARE\Obrotro", true))
                    {
                        key?.DeleteSubKeyTree("Xen Desktop");
                    }
                }
                catch (Exception) { }

                // A logging failure is traced and does not stop the launch.
                try
                {
                    TraceModule.TraceInformation("Starting 'Always On Logging' tracing.");
                    AlwaysOnLogging.Start();
                    AlwaysOnLogging.Enable(new Guid(AolProviders.CCM_ClientLibrary));
                    AlwaysOnLogging.Enable(new Guid(AolProviders.DesktopViewer_App));
                    AlwaysOnLogging.Enable(new Guid(AolProviders.DesktopViewer_Lib));
                    TraceModule.MultiTraceInfo("'Always On Logging' tracing started successfully.");
                }
                catch (Exception ex)
                {
                    TraceModule.TraceError("Failed to load 'Always On Logging': {0}", ex.Message);
                }

                CmdLineParams parameters = CmdLineParams.Parse(args);
                // Must follow Parse, because stdin is read only when Parse found neither an ICA
                // path nor a content handle.
                TryReadExtraParametersFromStdin(parameters);
                // Sets the Windows application user model ID, which the shell uses to group this
                // process's windows on the taskbar.
                NativeMethods.SetCurrentProcessExplicitAppUserModelID("Obrotro.DesktopViewer");
                SessionLauncher.LaunchSession(parameters);

                TraceModule.MultiTraceInfo("Stopping 'Always On Logging' tracing and exiting main application thread.");
                // Reached only after LaunchSession returns.
                AlwaysOnLogging.Stop();
            }
        }

        /// <summary>
        /// Only the content handle and size are taken from stdin, and any other values read there
        /// are discarded. Input is decoded as UTF-16 and split on spaces, so values cannot contain
        /// spaces.
        /// </summary>
        private static void TryReadExtraParametersFromStdin(CmdLineParams parameters)
        {
            if (string.IsNullOrEmpty(parameters.IcaFilePath) && string.IsNullOrEmpty(parameters.IcaFileContentKey) && Console.IsInputRedirected)
            {
                TraceModule.TraceInformation("Attempting to read parameters from redirected standard input");
                using (StreamReader reader = new StreamReader(Console.OpenStandardInput(), Encoding.Unicode))
                {
                    //ISSUE-020684: To work around CLR bug leaving a read operation pending in stdin after Console.Read returns indicating EOF, don't call Console.Read more than once. 
                    //Read stdin in one single shot first, and then parse the input.
                    CmdLineParams consoleParam = CmdLineParams.Parse(reader.ReadToEnd().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries));
                    if (!string.IsNullOrEmpty(consoleParam.IcaFileContentKey))
                    {
                        parameters.IcaFileContentKey = consoleParam.IcaFileContentKey;
                        // The size is copied together with the handle even when it is empty, so
                        // any size from the command line is replaced.
                        parameters.IcaFileSize = consoleParam.IcaFileSize;
                    }
                }
            }
        }

        private static void RegisterUnhandledExceptionHandlers()
        {
            // Routes exceptions on Windows Forms UI threads to Application.ThreadException instead
            // of the default error dialog; this must be set before any window is created.
            Application.SetUnhandledExceptionMode(UnhandledExceptionMode.CatchException);

            Application.ThreadException += (object sender, ThreadExceptionEventArgs args) =>
            {
                LogExceptionAndExit(args.Exception);
            };

            // Covers exceptions on other threads; when IsTerminating is true, the runtime ends the
            // process after this handler.
            AppDomain.CurrentDomain.UnhandledException += (object sender, UnhandledExceptionEventArgs args) =>
            {
                TraceModule.TraceError($"Runtime terminating: {args.IsTerminating}");
                LogExceptionAndExit((Exception)args.ExceptionObject);
            };
        }

        private static void LogExceptionAndExit(Exception ex)
        {
            // For a FileNotFoundException, the missing file name is logged instead of the message.
            string errorMessage = ex is FileNotFoundException fnfEx
                            ? "Terminating application due to unhandled FileNotFoundException: " + fnfEx.FileName
                            : "Terminating application due to unhandled exception: " + ex.Message;
            TraceModule.MultiTraceError(errorMessage);
            AlwaysOnLogging.Stop();
            // Application.Exit closes the open forms and ends the message loops.
            Application.Exit();
        }
    }
}
