namespace Obrotro.DesktopViewer
{
    /// <summary>
    /// How the session is shown in its window. Valid modes lie strictly between UNKNOWN and
    /// COUNT; AutomaticSize (best resolution), Fit and Large (actual size) are the Display page's
    /// choices.
    /// </summary>
    public enum DisplayMode
    {
        UNKNOWN,
        WINDOWED,
        AutomaticSize,
        Fit,
        Large,
        COUNT
    }
}
