namespace Obrotro.DesktopViewer.Native
{
    /// <summary> System owned / managed metrics. Ex. Window Borders. Cursor Height.
    ///      </summary>
    internal enum SystemMetric
    {
        /// <summary>
        /// Value must equal the Windows SM_CYSIZE index passed to GetSystemMetrics.
        /// </summary>
        SM_CYSIZE = 31
    }
}
