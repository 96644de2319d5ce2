using Obrotro.Diagnostics.Tracing;
using Obrotro.Utilities;

namespace Obrotro.DesktopViewer
{
    /// <summary>
    /// Module installer required by Log class
    /// </summary>
    [System.Diagnostics.CodeAnalysis.SuppressMessage( "Microsoft.Design",
                                                      "CA1034:NestedTypesShouldNotBeVisible",
                                                      Justification = "Required module installer."
    )]
    [TraceModule( "IcaClient_DesktopViewer_Lib",
                  "2F4F8731-73A7-40eb-9C65-F181D6D1E38C",
                  AolProviders.DesktopViewer_Lib
    )]
    internal sealed class MyTraceModuleInstaller : TraceModuleInstaller
    {
    }

    /// <summary>
    /// Use this class to add traces.
    /// </summary>
    internal sealed class Log : TraceModule<MyTraceModuleInstaller>
    {
    }
}
