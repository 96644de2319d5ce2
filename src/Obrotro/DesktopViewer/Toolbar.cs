/*
 * Declares the enumerations shared by the toolbar code: button background kinds, window states
 * that record which state a minimize came from, windowed or fullscreen toolbar mode, and thumbnail
 * add, update or remove actions.
 */
using System.Windows.Forms;
using Obrotro.DesktopViewer.Utilities;
using WFICALib;

namespace Obrotro.DesktopViewer
{
    public enum ButtonTypes
    {
        Unknown,
        LeftButton,
        RightButton,
        NormalButton,
        SeparatorButton
    }

    public enum InternalWindowStates
    {
        Maximized,
        Windowed,
        MinimizedFromMaximized,
        MinimizedFromWindowed
    }

    /// <summary>
    /// Indicates whether toolbar is in window mode or fullscreen mode
    /// </summary>
    public enum CommonToolBarModes
    {
        Unknown,
        Windowed,
        Fullscreen
    }

    enum ThumbnailState
    {
        Add,
        Update,
        Remove
    }
}
