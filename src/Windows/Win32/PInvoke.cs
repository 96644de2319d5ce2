using System.CodeDom.Compiler;
using System.Runtime.InteropServices;
using Windows.Win32.Foundation;
using Windows.Win32.UI.WindowsAndMessaging;

namespace Windows.Win32;

[GeneratedCode("Microsoft.Windows.CsWin32", "0.3.298+e4a7320acd.RR")]
internal static partial class PInvoke
{
    internal const uint WM_WINDOWPOSCHANGING = 70u;

    internal const uint WM_ENTERSIZEMOVE = 561u;

    internal const uint WM_EXITSIZEMOVE = 562u;

    internal const uint WM_DPICHANGED = 736u;

    [DllImport("USER32.dll", ExactSpelling = true, SetLastError = true)]
    internal static extern HWND GetWindow(HWND hWnd, GET_WINDOW_CMD uCmd);

    [DllImport("USER32.dll", ExactSpelling = true, SetLastError = true)]
    internal static extern BOOL SetLayeredWindowAttributes(HWND hwnd, COLORREF crKey, byte bAlpha, LAYERED_WINDOW_ATTRIBUTES_FLAGS dwFlags);
}
