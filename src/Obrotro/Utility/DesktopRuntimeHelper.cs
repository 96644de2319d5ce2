/*
 * Names the messages exchanged between parts of a desktop viewer, grouped by the prefixes UI2ENG_,
 * ENG2UI_ and DV2CM_, plus close choices and screen-edge directions.
 */
using System.Windows.Forms;

namespace Obrotro.Utility
{
    /// <summary>
    /// Values are implicit and count up from 0 in order: UI2ENG_CloseCancel is 0,
    /// ENG2UI_DismissDialog is 11, and DV2CM_CancelSessionReconnect is 34, so inserting or moving
    /// an entry renumbers every later one.
    /// </summary>
    public enum WindowMessageType
    {
        UI2ENG_CloseCancel,
        UI2ENG_CloseDisconnect,
        UI2ENG_CloseLogout,
        UI2ENG_HideOverlay,
        UI2ENG_Maximize,
        UI2ENG_ReconnectSession,
        UI2ENG_ShowOverlay,
        UI2ENG_Started,
        UI2ENG_UIWindowActivated,
        UI2ENG_UIWindowDeactivated,
        UI2ENG_WindowCreated,

        ENG2UI_DismissDialog,
        ENG2UI_Started,
        ENG2UI_SessionClosing,
        ENG2UI_SessionHidden,
        ENG2UI_SessionMoved,
        ENG2UI_SessionResized,
        ENG2UI_SessionShown,
        ENG2UI_SessionSizeOrMoveInProgress,
        ENG2UI_ResizingEnabled,
        ENG2UI_ResizingDisabled,
        ENG2UI_ShowConnectionDetailsRequested,
        ENG2UI_ShowDisconnectDialog,
        ENG2UI_ShowLogoutDialog,
        ENG2UI_ShowReconnectDialog,
        ENG2UI_ShowReconnectErrorDialog,
        ENG2UI_ShowReconnectingDialog,
        ENG2UI_DisplayChanged,
        ENG2UI_StartAccessibility,
        ENG2UI_InitDesktopMode,
        ENG2UI_BeginDesktopModeChange,
        ENG2UI_EndDesktopModeChange,
        ENG2UI_EnableAppProtection,
        ENG2UI_TopMostChanged,

        DV2CM_CancelSessionReconnect,
    };
}

namespace Obrotro.DesktopViewer
{
    /// <summary>
    /// None is 0, so it is the default of an unassigned CloseAction.
    /// </summary>
    internal enum CloseAction
    {
        None,
        Cancel,
        Disconnect,
        Logout,
    };

    public enum EdgeDirection
    {
        /// <summary>
        /// An unassigned EdgeDirection defaults to 0, which is Up, not Unknown.
        /// </summary>
        Unknown = -1,
        Up = 0,
        Left = 1,
        Down = 2,
        Right = 3,
    };
}
