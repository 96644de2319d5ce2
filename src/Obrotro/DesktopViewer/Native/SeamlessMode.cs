namespace Obrotro.DesktopViewer.Native
{
    /// <summary>
    /// Class defines available seamless modes for use when calling ResumeSeamless
    /// </summary>
    internal enum SeamlessMode : uint
    {
        /// <summary>
        /// Resume Seamless Session
        /// </summary>
        Resume = 1,
        /// <summary>
        /// Pause Seamless Session
        /// </summary>
        Pause,
        /// <summary>
        /// Toggle between paused and resumed state
        /// </summary>
        Toggle,
        /// <summary>
        /// Notify Window when Invalidate, Refresh, etc. (OffScreen Seamless)
        /// </summary>
        StartModal = 11,
        /// <summary>
        /// Don't Notify Window when Invalidate, Refresh, etc. (OffScreen Seamless)
        /// </summary>
        EndModal
    }
}
