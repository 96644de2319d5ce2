/*
 * Decides from an ICA ini file whether screen-capture protection is requested and, if so, turns it
 * on through a native export imported by ordinal. Enable asks ProtectedApp, which reads only the
 * first key of the ApplicationServers section, then calls ConfigureEntryProtect, which wraps the
 * native call. Enable reports failure only when protection was requested and not applied.
 */
using System;
using System.Runtime.InteropServices;
using Obrotro.Diagnostics.Tracing;
using Obrotro.DesktopViewer.Utilities;

namespace  Obrotro.DesktopViewer
{
    class AppProtection
    {
        [DllImport("ctxapclient32.dll", EntryPoint = "#13", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        public static extern bool EPDisableScreenshots(bool disableScreenshots, bool disableSnapshots);
        internal static bool Enable(IniFile icaIniFile)
        {
            // Starts true, so an unprotected app counts as success.
            bool isEnablingScreenProtectionSuccessful = true;
            if (ProtectedApp(icaIniFile))
            {
                if (ConfigureEntryProtect(true))
                {
                    Trace.TraceInformation("AppProtection: Enable : Enabling screen protection ");
                }
                else
                {
                    Trace.TraceInformation("AppProtection: failed to enforce screen protection.");
                    isEnablingScreenProtectionSuccessful = false;
                }
            }
            return isEnablingScreenProtectionSuccessful;
        }
        internal static bool ProtectedApp(IniFile icaIniFile)
        {
            bool isAppProtected = false;
            Trace.TraceInformation("AppProtection: ProtectedApp :Entry");

            foreach (var appServer in icaIniFile.GetSectionKeys("ApplicationServers"))
            {
               var result = icaIniFile.GetBoolValue(appServer, "AppProtectionScreenCapture");
               Trace.TraceInformation("AppProtection: ProtectedApp : Is AntiScreenCapture Enabled -  {0}", result);
                // The loop exits after the first key, so only that server's setting decides; an
                // empty section leaves false.
                isAppProtected = result;
                break;
            }
            return isAppProtected;
        }
        private static bool ConfigureEntryProtect(bool enable)
        {
            bool isEnableOrDisable = false;

            try
            {
                // One flag drives both screenshots and snapshots.
                isEnableOrDisable = EPDisableScreenshots(enable, enable);
            }
            catch (Exception ex)
            {
                // A missing DLL or entry point lands here, leaving the result false.
                Trace.TraceInformation("AppProtection : Exception while Enabling Anti-ScreenCapture Protection : {0} ", ex.Message);
            }
            return isEnableOrDisable;
        }

    }
}
