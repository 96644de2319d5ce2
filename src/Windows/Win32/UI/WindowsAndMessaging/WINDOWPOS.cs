using System.CodeDom.Compiler;

using Windows.Win32.Foundation;

namespace Windows.Win32.UI.WindowsAndMessaging;

[GeneratedCode("Microsoft.Windows.CsWin32", "0.3.298+e4a7320acd.RR")]
internal struct WINDOWPOS
{
    internal HWND hwnd;

    internal HWND hwndInsertAfter;

    internal int x;

    internal int y;

    internal int cx;

    internal int cy;

    internal SET_WINDOW_POS_FLAGS flags;
}
