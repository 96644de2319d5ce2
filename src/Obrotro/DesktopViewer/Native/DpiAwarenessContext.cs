/*
 * Negative codes for DPI awareness levels, from -1 (unaware) to -5 (GDI-scaled).
 */
namespace Obrotro.DesktopViewer.Native
{
    public enum DpiAwarenessContext
    {
        Unaware = -1,
        SystemAware = -2,
        PerMonitorAware = -3,
        PerMonitorAwareV2 = -4,
        UnawareGdiScaled = -5
    }
}
