/*
 * Lists token elevation kinds as integer codes numbered from one.
 */
namespace Obrotro.DesktopViewer.Native
{
    enum TOKEN_ELEVATION_TYPE
    {
        TokenElevationTypeDefault = 1,
        /// <summary>
        /// Implicit values continue from one, so Full is 2 and Limited is 3.
        /// </summary>
        TokenElevationTypeFull,
        TokenElevationTypeLimited
    }
}
