using System;
using System.Runtime.InteropServices;

#nullable enable

namespace Obrotro.DesktopViewer
{

    /// <summary>
    /// Structure to contain Reconnect configuration.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct RECONNECTCONFIG
    {
        public int cgp_ttl;                 // How long we should continue connecting
        public int cgp_warntime;            // How long we should wait before warning the user.
        public short cgpSessionReliabilityVersion;          // Session Reliability version
        public short cgpSessionReliabilityUIFlags;          // Session Reliability UI Flags
        public ushort cgpSessionReliabilityUIDimmingPercentage;  // Session Reliability UI Dimming Percentage
        public ushort usAcrTimeout;   // Auto Client Reconnect session linger timeout
        public ushort usACRUIFlags;   // Auto Client Reconnect UI Flags
        public ushort usACRUIDimmingPercentage;  // Auto Client Reconnect UI Dimming Percentage
        /// <summary>
        /// Measured in units of 10 seconds, so a value of 6 means 60 seconds.
        /// </summary>
        public ushort usACREstimatedTCPTimeout;  // allow override reconnect estimated TCP timeout in 10 seconds time unit
    };

    /// <summary>
    /// Values start at 0x0004 and are explicit, so they can be matched against numbers from native
    /// code.
    /// </summary>
    public enum WM_CTXIME_TYPE : uint
    {
        WINDOWPOSCHANGED = 0x0004,
        INPUTLANGCHANGE = 0x0005,
        INPUTPANE_SHOWING = 0x0006,
        INPUTPANE_HIDING = 0x0007,
        INPUTPANE_TRYSHOW = 0x0008,
        INPUTPANE_TRYHIDE = 0x0009,
        COVERED_WINDOW_STATE = 0x000A,
    };
}
