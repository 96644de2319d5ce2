// Stand-ins for host services the start calls: crash reporting (SentryCrashReportingHelper),
// which records that it started and sends nothing, and the DPI-awareness policy (LibRender.Net),
// which records the policy the process asked for.
using Obrotro.Diagnostics.Tracing;

namespace SentryCrashReportingHelper
{
    public sealed class SentryCrashReporting
    {
        public bool IsStarted { get; private set; }

        public void InitCrashReporting(string dsn, string environment)
        {
            IsStarted = true;
            TraceModule.TraceInformation("Crash reporting started for environment {0}; nothing is sent from this machine.", environment);
        }
    }
}

namespace LibRender.Net
{
    public static class DpiAwarenessPolicy
    {
        public static bool IsPerProcess { get; private set; }

        public static void EnablePerProcess()
        {
            IsPerProcess = true;
            TraceModule.TraceInformation("DPI awareness set per process.");
        }
    }
}
