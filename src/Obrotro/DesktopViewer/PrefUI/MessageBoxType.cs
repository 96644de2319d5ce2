namespace Obrotro.DesktopViewer.PrefUI;

/// <summary>The messages MessageBoxHelper knows.</summary>
public enum MessageBoxType
{
    DeviceAttachFailure,
    DeviceReleaseFailure,
}
