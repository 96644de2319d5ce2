// Stand-in for the connection manager's client library (Obrotro.CCM.ClientLibrary): a session's
// launch-file strings, from the launch its engine runs, and its security settings, kept per
// session name and option under HKCU\SOFTWARE\Obrotro\CCM\Security\<session> (0 when never set).
using System;
using Microsoft.Win32;
using WFICALib;

namespace Obrotro.CCM.ClientLibrary
{
    public enum CCMIcaProfileStringOption
    {
        ApplicationServersSection_ServerName,
    }

    public static class CcmSdk
    {
        public static int GetIcaProfileString(uint sessionId, CCMIcaProfileStringOption option, out string value)
        {
            value = SessionEngine.Find(sessionId)?.Application;
            return value == null ? 1 : 0;
        }

        public static int GetSecuritySettings(uint sessionId, Enum option, out int value)
        {
            using RegistryKey key = Registry.CurrentUser.OpenSubKey(SecurityKey(sessionId));
            value = key?.GetValue(option.ToString()) is int stored ? stored : 0;
            return 0;
        }

        public static int SetSecuritySettings(uint sessionId, Enum option, int value)
        {
            using RegistryKey key = Registry.CurrentUser.CreateSubKey(SecurityKey(sessionId));
            key.SetValue(option.ToString(), value, RegistryValueKind.DWord);
            return 0;
        }

        private static string SecurityKey(uint sessionId) =>
            @"SOFTWARE\Obrotro\CCM\Security\" + (SessionEngine.Find(sessionId)?.SessionName ?? sessionId.ToString());
    }
}
