// Stand-ins for host services the start calls: crash reporting (SentryCrashReportingHelper),
// which records its start in the trace and sends nothing, and the DPI-awareness policy
// (LibRender.Net), which records there the policy the process asked for.
using Obrotro.Diagnostics.Tracing;

namespace SentryCrashReportingHelper
{
    public sealed class SentryCrashReporting
    {
        public void InitCrashReporting(string dsn, string environment)
        {
            TraceModule.TraceInformation("Crash reporting started for environment {0}; nothing is sent from this machine.", environment);
        }
    }
}

namespace LibRender.Net
{
    public static class DpiAwarenessPolicy
    {
        public static void EnablePerProcess()
        {
            TraceModule.TraceInformation("DPI awareness set per process.");
        }
    }
}
