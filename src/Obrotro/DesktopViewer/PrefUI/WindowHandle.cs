/*
 * Wraps a raw native window handle so it can be passed where Windows Forms expects an
 * IWin32Window, such as a dialog owner.
 */
using Obrotro.Settings.Library;
using System;
using System.Security.Principal;
using System.Windows.Forms;
using Obrotro.RedirectionManager;

namespace Obrotro.DesktopViewer.PrefUI
{
    internal class WindowHandle : IWin32Window
    {
        /// <summary>
        /// Stores the handle exactly as given, with no check that it is nonzero or still refers to
        /// a window.
        /// </summary>
        public WindowHandle(IntPtr handle) => Handle = handle;

        public IntPtr Handle { get; }
    }
}
