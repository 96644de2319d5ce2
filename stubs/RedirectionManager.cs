// Stand-in for the redirection manager library (Obrotro.RedirectionManager): its trace module.
using Obrotro.Diagnostics.Tracing;

namespace Obrotro.RedirectionManager
{
    public static class TraceModuleInitializer
    {
        [TraceModule("IcaClient_RedirectionManager", "3E1B5C9A-6F0D-4B8E-9C47-2D1A8F6E5B30", "361B7154-D631-42C0-891E-F032201769FA")]
        public sealed class TraceModuleInstaller : Obrotro.Diagnostics.Tracing.TraceModuleInstaller
        {
        }
    }
}
