namespace Obrotro.DesktopViewer.Native
{
    /// <summary>How strong the session's connection is; POOR to EXCELLENT are 1 to 4.</summary>
    public enum ConnectionStrengthScore
    {
        CONNECTION_STRENGTH_INDICATOR_SCORE_POOR = 1,
        CONNECTION_STRENGTH_INDICATOR_SCORE_FAIR = 2,
        CONNECTION_STRENGTH_INDICATOR_SCORE_GOOD = 3,
        CONNECTION_STRENGTH_INDICATOR_SCORE_EXCELLENT = 4,
        CONNECTION_STRENGTH_INDICATOR_SCORE_INTERRUPTED = 5,
    }

    /// <summary>The metrics a score is made from, as bits.</summary>
    [System.Flags]
    public enum ConnectionStrengthMetric : uint
    {
        CONNECTION_STRENGTH_METRIC_ROUND_TRIP_TIME = 0x1,
        CONNECTION_STRENGTH_METRIC_PACKET_LOSS = 0x2,
        CONNECTION_STRENGTH_METRIC_BANDWIDTH = 0x4,
        CONNECTION_STRENGTH_METRIC_WIFI_SIGNAL_STRENGTH = 0x8,
    }

    /// <summary>A session's connection strength as the connection details show it.</summary>
    public struct CCM_CONNECTION_STRENGTH_METRICS
    {
        public ConnectionStrengthScore score;
        /// <summary>The ConnectionStrengthMetric bits of the metrics that were measured.</summary>
        public uint contributingMetrics;
        public ulong roundTripTimeInMilliseconds;
        public ulong estimatedBandwidthInBitsPerSecond;
        public string clientVersion;
        public string clientIP;
        public string remoteHostName;
        public string remoteOs;
        public string remoteHostVersion;
        public string gatewayName;
        public char[] transportProtocol;
    }
}
