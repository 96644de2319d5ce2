using Obrotro.Diagnostics.Tracing;


namespace Obrotro.DesktopViewer.PrefUI
{

    /// <summary>
    /// The third argument ties this module to the PrefUI_App entry in AolProviders, so its log
    /// output is grouped under that provider.
    /// </summary>
    [TraceModule("IcaClient_DesktopViewer_PrefUI_App", "C8DCE826-2A84-4FC1-A19B-E60D5FC921AA", Obrotro.Utilities.AolProviders.PrefUI_App)]
    internal sealed class MyTraceModuleInstaller : TraceModuleInstaller
    {
    }

    /// <summary>
    /// Code in this application logs through Log, which takes its module settings from
    /// MyTraceModuleInstaller.
    /// </summary>
    internal sealed class Log : TraceModule<MyTraceModuleInstaller>
    {
    }
}
