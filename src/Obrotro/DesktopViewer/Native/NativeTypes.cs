/*
 * Defines interop types for a connection-strength report and a most-frequent-status code, laid out
 * to match a native memory layout.
 */
using System.Runtime.InteropServices;

namespace Obrotro.DesktopViewer.Native
{
    /// <summary>
    /// Pack = 1 removes padding, so fields sit back to back in declared order; reordering or
    /// resizing any field shifts every later offset.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    internal struct CCM_CONNECTION_STRENGTH_METRICS_REPORT
    {
        public long timePoint;
        public ulong sessionSizeInPixels;
        public ConnectionStrengthScore score;
        public ConnectionStrengthMetric metricsContributingToCalculation;
        public ConnectionStrengthMetric metricsContributingToScore;

        public ulong roundTripTime;             // RTT
        public ConnectionStrengthScore roundTripTimeScore;

        public ulong bandwidth;
        public ConnectionStrengthScore bandwidthScore;

        public byte packetLoss;
        public ConnectionStrengthScore packetLossScore;

        public sbyte wifiSignalStrength;
        public ConnectionStrengthScore wifiSignalStrengthScore;

        public byte cpuUtilization;
        public byte memoryUtilization;
        public byte diskUtilization;

        /// <summary>
        /// Kept as a raw byte so it takes exactly one byte; any nonzero value counts as
        /// disconnected.
        /// </summary>
        private byte _isDisconnected;
        public bool IsDisconnected() => _isDisconnected != 0;
    }

    /// <summary>
    /// Values start at 1, so zeroed memory matches no named member.
    /// </summary>
    internal enum ConnectionStrengthMostFrequentStatus
    {
        CSI_MOST_FREQUENT_STATUS_POOR = 1,
        CSI_MOST_FREQUENT_STATUS_FAIR = 2,
        CSI_MOST_FREQUENT_STATUS_GOOD = 3,
        CSI_MOST_FREQUENT_STATUS_EXCELLENT = 4,
        CSI_MOST_FREQUENT_STATUS_DISCONNECTED = 5,
        CSI_MOST_FREQUENT_STATUS_NO_DATA = 6
    }
}
