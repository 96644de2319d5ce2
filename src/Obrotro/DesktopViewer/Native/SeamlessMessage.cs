namespace Obrotro.DesktopViewer.Native
{
    /// <summary>
    /// Provides definitions for commands/messages that can be sent to CMIView.dll
    /// </summary>
    internal enum SeamlessMessage : uint
    {
        /// <summary>
        /// Message to send to update Seamless Rendering region <see cref="RECT.Left" /><see cref="RECT.Top" />
        /// <para>
        /// lParam - Ptr to RECT containing new offset values
        /// wParam - Unused (use 0)
        /// </para>
        /// </summary>
        WM_REV_SEAMLESS_OFFSET = 0x500,

        /// <summary>
        /// Implicitly 0x501; each following member increments by one, so inserting or reordering
        /// members shifts every later message id the native side expects.
        /// </summary>
        WM_CHANGE_SEAMLESS_MODE,

        /// <summary>
        /// Bring To Front Message
        /// lParam - 0 - Normal, 1 - Send a notify, 2 - with MAX_TOP
        /// wParam - ViewerWindow Handle
        /// </summary>
        WM_BRING_TO_FRONT,

        /// <summary>
        /// Message to CMIView to add NoReflectRegion window
        /// lParam - 0 - regular NoReflectRegion, 1 - Action Center NoReflectRegion
        /// wParam - ViewerWindow Handle
        /// </summary>
        WM_ADD_NO_REFLECT_WND,

        /// <summary>
        /// Message to get window position update and also modify WindowTwi CustomClass
        /// lParam - 0 - get window update, 1 - change WindowTwi CustomClass
        /// wParam - ViewerWindow Handle
        /// </summary>
        WM_TWI_UPDATEWINDOW,

        /// <summary>
        /// Message to CMIView window to send message to ViewerWindow to show toaster - used by the Host
        /// lParam - 0 - plain title, 1 - title - %s - path/filename, 2 - title - %s has been stopped from running.
        /// wParam - ViewerWindow Handle
        /// </summary>
        WM_SHOW_TOASTER
    }
}
